using System.Collections.Generic;

// A dictionary by int key that keeps the order of addition, so that its elements are also read by index
public class IndexedDictionary {
	private Dictionary<int, object> Values = new Dictionary<int, object>();
	private List<int> Keys = new List<int>();

	public object this[int key] {
		get { return Values[key]; }
		set {
			if (!Values.ContainsKey(key)) {
				Keys.Add(key);
			}
			Values[key] = value;
		}
	}

	public int Count {
		get { return Keys.Count; }
	}

	public void Add(int key, object value) {
		Values.Add(key, value);
		Keys.Add(key);
	}

	public bool ContainsKey(int key) {
		return Values.ContainsKey(key);
	}

	public int IndexOf(int key) {
		return Keys.IndexOf(key);
	}

	public int KeyAtIndex(int index) {
		return Keys[index];
	}

	public object ElementAtIndex(int index) {
		if (index < 0 || index >= Keys.Count) {
			return null;
		}
		return Values[Keys[index]];
	}

	public IEnumerator<KeyValuePair<int, object>> GetEnumerator() {
		foreach (int key in Keys) {
			yield return new KeyValuePair<int, object>(key, Values[key]);
		}
	}
}
