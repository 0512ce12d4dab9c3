// Replacement for the SimpleJSON plug-in, handing on to Newtonsoft.Json: the read-only part the
// scripts use. A missing key gives a node that equals null and reads as "" / 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON {

	public class JSONNode {
		internal JToken token;

		/// <summary>
		/// Each call makes a new wrapper, so two reads of the same key give different objects and
		/// == between them is false, while SimpleJSON's indexers hand back the one stored node.
		/// </summary>
		internal static JSONNode Wrap(JToken t) {
			if (t is JObject)
				return new JSONClass { token = t };
			if (t is JArray)
				return new JSONArray { token = t };
			return new JSONNode { token = t };
		}

		public static JSONNode Parse(string text) {
			if (string.IsNullOrWhiteSpace(text))
				return new JSONNode();
			JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
			return Wrap(JToken.ReadFrom(reader));
		}

		bool Missing { get { return token == null || token.Type == JTokenType.Null; } }

		public JSONNode this[string key] {
			get { return token is JObject o && o.TryGetValue(key, out JToken v) ? Wrap(v) : new JSONNode(); }
		}

		public JSONNode this[int index] {
			get { return token is JArray a && index >= 0 && index < a.Count ? Wrap(a[index]) : new JSONNode(); }
		}

		public int Count { get { return token is JContainer c ? c.Count : 0; } }

		public string Value {
			get {
				if (token is JValue v && v.Value != null)
					return v.Value is bool b ? (b ? "true" : "false") : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
				// An object or array reads here as its compact JSON text, where SimpleJSON's
				// containers give an empty Value.
				return token is JContainer ? token.ToString(Formatting.None) : string.Empty;
			}
		}

		public int AsInt { get { return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0; } }

		public float AsFloat { get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f; } }

		public double AsDouble { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0; } }

		public bool AsBool { get { return bool.TryParse(Value, out bool v) ? v : AsInt != 0; } }

		public JSONArray AsArray { get { return this as JSONArray; } }

		public JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { return token == null ? string.Empty : token.ToString(Formatting.None); }

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b) {
			bool aNull = (object)a == null || a.Missing;
			if (b == null)
				return aNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode> {
		public IEnumerator<JSONNode> GetEnumerator() {
			foreach (JToken t in (JArray)token)
				yield return Wrap(t);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>> {
		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() {
			foreach (KeyValuePair<string, JToken> p in (JObject)token)
				yield return new KeyValuePair<string, JSONNode>(p.Key, Wrap(p.Value));
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public static class JSON {
		public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
	}
}
