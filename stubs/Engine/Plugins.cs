// Stand-ins for the plug-ins the scripts use:
// - GoKit: tweens of float, colour, position and scale properties, advanced by the engine's frame
//   loop, with chains, ease types and completion handlers.
// - Spine runtime (Spine, Spine.Unity): a SkeletonAnimation that plays a named clip for a fixed
//   length of game time and fires AnimationState.Complete at the end of each loop.
// - DarkTonic.MasterAudio: only its namespace is used by the scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, BackOut, QuadIn, QuadOut, QuadInOut, BounceOut, ElasticOut }

public enum GoTweenState { Running, Paused, Complete, Destroyed }

public abstract class AbstractTweenProperty {
	protected bool relative;
	protected bool from;
	internal abstract void Prepare(object target, bool isFrom);
	internal abstract void Apply(object target, float t);
}

// A float, colour or vector member of the target, found by name.
public class NamedTweenProperty<T> : AbstractTweenProperty {
	string member;
	T end;
	T start;
	Func<T, T, float, T> lerp;
	Func<T, T, T> add;

	internal NamedTweenProperty(string member, T end, bool relative, Func<T, T, float, T> lerp, Func<T, T, T> add) {
		this.member = member;
		this.end = end;
		this.relative = relative;
		this.lerp = lerp;
		this.add = add;
	}

	internal static object Get(object target, string name) {
		Type t = target.GetType();
		PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (p != null)
			return p.GetValue(target);
		return t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);
	}

	internal static void Set(object target, string name, object value) {
		Type t = target.GetType();
		PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (p != null && p.CanWrite)
			p.SetValue(target, value);
		else
			t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(target, value);
	}

	internal override void Prepare(object target, bool isFrom) {
		T current = (T)Get(target, member);
		T goal = relative ? add(current, end) : end;
		if (isFrom) {
			start = goal;
			end = current;
		}
		else {
			start = current;
			end = goal;
		}
		relative = false;
	}

	internal override void Apply(object target, float t) { Set(target, member, lerp(start, end, t)); }
}

public class PositionTweenProperty : AbstractTweenProperty {
	Vector3 end, start;
	bool local;

	public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) {
		end = endValue;
		relative = isRelative;
		local = useLocalPosition;
	}

	internal override void Prepare(object target, bool isFrom) {
		Transform t = (Transform)target;
		Vector3 current = local ? t.localPosition : t.position;
		Vector3 goal = relative ? current + end : end;
		start = isFrom ? goal : current;
		end = isFrom ? current : goal;
		relative = false;
	}

	internal override void Apply(object target, float t) {
		Transform tr = (Transform)target;
		Vector3 v = Vector3.Lerp(start, end, t);
		if (local)
			tr.localPosition = v;
		else
			tr.position = v;
	}
}

public class GoTweenConfig {
	internal List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal GoEaseType easeType = GoEaseType.Linear;

	static Vector3 V3(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }

	public GoTweenConfig floatProp(string name, float endValue, bool isRelative = false) {
		properties.Add(new NamedTweenProperty<float>(name, endValue, isRelative, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
		return this;
	}

	public GoTweenConfig colorProp(string name, Color endValue, bool isRelative = false) {
		properties.Add(new NamedTweenProperty<Color>(name, endValue, isRelative, Color.Lerp,
			(a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)));
		return this;
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) {
		properties.Add(new NamedTweenProperty<Vector3>("localScale", endValue, isRelative, V3, (a, b) => a + b));
		return this;
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) {
		properties.Add(new PositionTweenProperty(endValue, isRelative, true));
		return this;
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) {
		properties.Add(new PositionTweenProperty(endValue, isRelative, false));
		return this;
	}

	public GoTweenConfig addTweenProperty(AbstractTweenProperty property) {
		properties.Add(property);
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType type) {
		easeType = type;
		return this;
	}

}

public abstract class AbstractGoTween {
	public GoTweenState state = GoTweenState.Paused;
	public float duration;
	internal float elapsed;
	internal Action<AbstractGoTween> completeHandler;

	public void setOnCompleteHandler(Action<AbstractGoTween> handler) { completeHandler = handler; }

	public void play() {
		if (state == GoTweenState.Paused)
			state = GoTweenState.Running;
		if (!Go.tweens.Contains(this))
			Go.tweens.Add(this);
	}

	public void pause() { state = GoTweenState.Paused; }

	public void destroy() { state = GoTweenState.Destroyed; }

	public bool isComplete { get { return state == GoTweenState.Complete; } }

	internal abstract bool Targets(object target);

	internal abstract void Start();

	// Advances by dt; true when complete.
	internal bool Advance(float dt) {
		if (elapsed == 0f)
			Start();
		elapsed += dt;
		Show(duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration));
		if (elapsed < duration)
			return false;
		state = GoTweenState.Complete;
		completeHandler?.Invoke(this);
		return true;
	}

	internal abstract void Show(float t);
}

public class GoTween : AbstractGoTween {
	public object target;
	GoTweenConfig config;
	bool isFrom;
	bool started;

	public GoTween(object target, float duration, GoTweenConfig config) : this(target, duration, config, false) { }

	internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom) {
		this.target = target;
		this.duration = duration;
		this.config = config;
		this.isFrom = isFrom;
		if (isFrom)
			Start();
	}

	internal override bool Targets(object t) { return ReferenceEquals(target, t); }

	internal override void Start() {
		if (started)
			return;
		started = true;
		foreach (AbstractTweenProperty p in config.properties)
			p.Prepare(target, isFrom);
		if (isFrom)
			Show(0f);
	}

	// Ease curves: linear, and an overshoot for BackOut.
	static float Ease(GoEaseType type, float t) {
		if (type == GoEaseType.BackOut) {
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		}
		// QuadIn, QuadOut, QuadInOut, BounceOut and ElasticOut fall through to linear in this
		// stub, while GoKit gives each its own curve.
		return t;
	}

	internal override void Show(float t) {
		if (target is UnityEngine.Object o && !o)
			return;
		float eased = Ease(config.easeType, t);
		foreach (AbstractTweenProperty p in config.properties)
			p.Apply(target, eased);
	}
}

public class GoTweenChain : AbstractGoTween {
	List<AbstractGoTween> items = new List<AbstractGoTween>();
	int index;

	public GoTweenChain append(AbstractGoTween tween) {
		Go.tweens.Remove(tween);
		tween.state = GoTweenState.Paused;
		items.Add(tween);
		duration += tween.duration;
		return this;
	}

	internal override bool Targets(object target) { return items.Any(i => i.Targets(target)); }

	internal override void Start() { }

	internal override void Show(float t) {
		float at = t * duration;
		while (index < items.Count) {
			AbstractGoTween item = items[index];
			float before = items.Take(index).Sum(i => i.duration);
			float dt = Math.Min(at - before, item.duration) - item.elapsed;
			if (dt <= 0f && item.duration > 0f)
				return;
			if (!item.Advance(Math.Max(dt, 0f)))
				return;
			index++;
		}
	}
}

public class GoSpline {
	public List<Vector3> nodes;
	/// <summary>
	/// useStraightLines is ignored and the nodes are only stored in this stub, while GoKit uses it
	/// to choose a straight-line or curved path.
	/// </summary>
	public GoSpline(IEnumerable<Vector3> nodes, bool useStraightLines = false) { this.nodes = nodes.ToList(); }
	public void closePath() { nodes.Add(nodes[0]); }
}

public static class Go {
	internal static List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		GoTween t = new GoTween(target, duration, config, false);
		t.play();
		return t;
	}

	public static GoTween from(object target, float duration, GoTweenConfig config) {
		GoTween t = new GoTween(target, duration, config, true);
		t.play();
		return t;
	}

	public static void addTween(AbstractGoTween tween) { tween.play(); }

	public static void killAllTweensWithTarget(object target) {
		foreach (AbstractGoTween t in tweens.Where(t => t.Targets(target)).ToList()) {
			t.destroy();
			tweens.Remove(t);
		}
	}

	// Called by the engine once a frame.
	internal static void Update(float dt) {
		foreach (AbstractGoTween t in tweens.ToList())
			if (t.state == GoTweenState.Running && t.Advance(dt))
				tweens.Remove(t);
			else if (t.state == GoTweenState.Destroyed)
				tweens.Remove(t);
	}
}

public static class GoKitTweenExtensions {
	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) {
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) {
		return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
	}
}

namespace Spine {
	public class AnimationState {
		public float TimeScale = 1f;

		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event CompleteDelegate Complete;

		internal void OnComplete(int loops) { Complete?.Invoke(this, 0, loops); }
	}
}

namespace Spine.Unity {
	public class SkeletonAnimation : MonoBehaviour {
		// Length of each clip in seconds of game time.
		static readonly Dictionary<string, float> ClipLength = new Dictionary<string, float> {
			{ "Idle", 1f }, { "Run", 0.6f }, { "Shoot", 0.8f }, { "Shoot2", 0.8f }, { "Prepare", 0.5f }, { "Dead", 1f }
		};

		[NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();   // each instance its own
		public bool loop;
		public float timeScale = 1f;
		string clip;
		float clipTime;
		int loops;
		int lastFrame = -1;

		public string AnimationName {
			get { return clip; }
			set {
				if (clip == value)
					return;
				clip = value;
				clipTime = 0f;
				loops = 0;
			}
		}

		public void Update() {
			if (lastFrame == Engine.Frame || string.IsNullOrEmpty(clip))
				return;
			lastFrame = Engine.Frame;
			// A clip not in the table lasts one second in this stub, while the Spine runtime takes
			// each clip's duration from the skeleton data.
			float length = ClipLength.TryGetValue(clip, out float l) ? l : 1f;
			if (!loop && loops > 0)
				return;
			clipTime += Time.deltaTime * timeScale * state.TimeScale;
			if (clipTime < length)
				return;
			clipTime = loop ? clipTime - length : length;
			loops++;
			state.OnComplete(loops);
		}
	}
}

namespace DarkTonic.MasterAudio {
	// The audio plug-in's main class; the scripts only import its namespace.
	public class MasterAudio { }
}
