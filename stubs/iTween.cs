// Stand-in for the iTween tween library and its extensions: each tween is a component on the
// object it moves, scales or rotates over its time on the engine's frames, with its ease, delay and
// loop type, local or not, and sends its "oncomplete" message to the object at the end.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Nineteen ease types at the top level; iTween's own EaseType is nested in iTween and also has
/// sine, quart and quint eases.
/// </summary>
public enum EaseType
{
	linear, spring, punch,
	easeInQuad, easeOutQuad, easeInOutQuad,
	easeInCubic, easeOutCubic, easeInOutCubic,
	easeInExpo, easeOutExpo, easeInOutExpo,
	easeInCirc, easeOutCirc, easeInOutCirc,
	easeInBounce, easeOutBounce,
	easeInElastic, easeOutElastic
}

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Rotate, PunchScale }

	Kind kind;
	Hashtable args;
	bool relative;
	bool islocal;
	float time = 1f;
	float delay;
	float elapsed;
	string loopType = "none";
	EaseType ease = EaseType.easeOutExpo;
	bool begun;
	bool reversed;
	Vector3 from;
	Vector3 to;

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2) { table[((string)pairs[i]).ToLowerInvariant()] = pairs[i + 1]; }
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, false, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, false, args); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, Kind.Scale, true, args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, false, args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, true, args); }

	internal static void PunchScale(GameObject target, Vector3 amount, float time, float delay)
	{
		Launch(target, Kind.PunchScale, true, Hash("x", amount.x, "y", amount.y, "z", amount.z, "time", time, "delay", delay, "easetype", EaseType.punch));
	}

	static void Launch(GameObject target, Kind kind, bool relative, Hashtable args)
	{
		// A new tween of the same kind takes over from the one running on the object.
		foreach (iTween old in target.GetComponents<iTween>()) {
			if (old.kind == kind && old.enabled) { old.End(); }
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.relative = relative;
		tween.args = args;
		// Rotations and scales default to local here; in iTween, RotateTo turns in world space
		// unless islocal is true.
		tween.islocal = args.ContainsKey("islocal") ? Convert.ToBoolean(args["islocal"]) : kind != Kind.Move;
		if (args.ContainsKey("time")) { tween.time = Convert.ToSingle(args["time"], CultureInfo.InvariantCulture); }
		if (args.ContainsKey("delay")) { tween.delay = Convert.ToSingle(args["delay"], CultureInfo.InvariantCulture); }
		if (args.ContainsKey("looptype")) { tween.loopType = args["looptype"].ToString(); }
		if (args.ContainsKey("easetype")) { tween.ease = args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString(), true); }
	}

	public static void Stop(GameObject target) { Stop(target, false); }

	/// <summary>Ends the object's tweens, and its children's when asked, where they stand.</summary>
	public static void Stop(GameObject target, bool includeChildren)
	{
		iTween[] tweens = includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
		foreach (iTween tween in tweens) { tween.End(); }
	}

	void End()
	{
		enabled = false;
		Destroy(this);
	}

	Vector3 Current {
		get {
			switch (kind) {
			case Kind.Move: return islocal ? transform.localPosition : transform.position;
			case Kind.Rotate: return islocal ? transform.localEulerAngles : transform.eulerAngles;
			default: return transform.localScale;
			}
		}
		set {
			switch (kind) {
			case Kind.Move: if (islocal) { transform.localPosition = value; } else { transform.position = value; } break;
			case Kind.Rotate:
				if (islocal) { transform.localRotation = Quaternion.Euler(value); } else { transform.rotation = Quaternion.Euler(value); }
				break;
			default: transform.localScale = value; break;
			}
		}
	}

	float Arg(string axis, float current)
	{
		if (!args.ContainsKey(axis)) { return current; }
		float v = Convert.ToSingle(args[axis], CultureInfo.InvariantCulture);
		switch (kind) {
		case Kind.Scale: return relative ? current * v : v;
		case Kind.Rotate: return relative ? current + v * 360f : v;
		default: return v;
		}
	}

	void Begin()
	{
		begun = true;
		from = Current;
		Vector3 target = new Vector3(Arg("x", from.x), Arg("y", from.y), Arg("z", from.z));
		if (kind == Kind.Rotate && !relative) {
			// Turns the short way round to an absolute angle.
			target = new Vector3(Nearest(from.x, target.x), Nearest(from.y, target.y), Nearest(from.z, target.z));
		}
		to = target;
	}

	static float Nearest(float from, float to)
	{
		float d = ((to - from) % 360 + 540) % 360 - 180;
		return from + d;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) { return; }
		if (!begun) { Begin(); }
		float t = time <= 0 ? 1f : Mathf.Clamp((elapsed - delay) / time, 0f, 1f);
		float p = Ease(ease, reversed ? 1f - t : t);
		if (kind == Kind.PunchScale) {
			Current = from + to * p;
		} else {
			Current = from + (to - from) * p;
		}
		if (t < 1f) { return; }
		if (loopType == "loop" || loopType == "pingPong") {
			elapsed = delay;
			if (loopType == "pingPong") { reversed = !reversed; }
			return;
		}
		End();
		// Always sent to the tween's own object, with a receiver required; iTween also honours
		// oncompletetarget and sends with DontRequireReceiver, so a missing handler logs no error
		// there.
		if (args.ContainsKey("oncomplete")) { gameObject.SendMessage((string)args["oncomplete"], args["oncompleteparams"]); }
	}

	static float Ease(EaseType e, float t)
	{
		switch (e) {
		case EaseType.linear: return t;
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2 - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1 + (t - 1) * (t - 1) * (t - 1);
		case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
		case EaseType.easeInExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
		case EaseType.easeOutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		case EaseType.easeInOutExpo: return t < 0.5f ? Ease(EaseType.easeInExpo, 2 * t) / 2 : 0.5f + Ease(EaseType.easeOutExpo, 2 * t - 1) / 2;
		case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - t * t);
		case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
		case EaseType.easeInOutCirc: return t < 0.5f ? Ease(EaseType.easeInCirc, 2 * t) / 2 : 0.5f + Ease(EaseType.easeOutCirc, 2 * t - 1) / 2;
		case EaseType.easeInBounce: return 1 - Ease(EaseType.easeOutBounce, 1 - t);
		case EaseType.easeOutBounce:
			if (t < 1 / 2.75f) { return 7.5625f * t * t; }
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		case EaseType.easeInElastic: return 1 - Ease(EaseType.easeOutElastic, 1 - t);
		case EaseType.easeOutElastic: return t == 0 || t == 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * 2 * Mathf.PI / 3) + 1;
		case EaseType.spring: return Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t;
		case EaseType.punch: return t >= 1 ? 0 : Mathf.Sin(t * Mathf.PI * 4) * (1 - t);
		default: return t;
		}
	}

	public override string ToString()
	{
		return "iTween " + kind + " to " + to + (loopType != "none" ? " " + loopType : "");
	}
}

public static class iTweenExtensions
{
	public static void MoveTo(this GameObject go, Vector3 position, float time, float delay, EaseType easeType)
	{
		iTween.MoveTo(go, iTween.Hash("x", position.x, "y", position.y, "z", position.z, "time", time, "delay", delay, "easetype", easeType, "islocal", true));
	}

	public static void PunchScale(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.PunchScale(go, amount, time, delay);
	}
}
