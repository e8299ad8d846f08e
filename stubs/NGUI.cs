// Stand-in for the NGUI user-interface kit: widgets that keep what they show (their ToString
// says it), the panel, button, input, root, event trigger and its delegates, TweenAlpha, NGUITools
// and NGUIMath.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	protected virtual string Shows { get { return ""; } }

	public override string ToString()
	{
		return GetType().Name + Shows + " colour " + color + (enabled ? "" : " (disabled)");
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public bool applyGradient;
	public Color effectColor = Color.black;

	protected override string Shows { get { return " \"" + text + "\""; } }
}

public class UISprite : UIWidget
{
	public string spriteName = "";

	protected override string Shows { get { return " " + spriteName; } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	protected override string Shows { get { return mainTexture != null ? " " + mainTexture : ""; } }
}

public class UISlider : MonoBehaviour
{
	float current;

	/// <summary>Kept within 0..1.</summary>
	public float value {
		get { return current; }
		set { current = Mathf.Clamp(value, 0f, 1f); }
	}

	public override string ToString() { return "UISlider " + value.ToString("0.00", CultureInfo.InvariantCulture); }
}

public class UIPanel : MonoBehaviour
{
	public override string ToString() { return "UIPanel" + (enabled ? "" : " (disabled)"); }
}

public class UIButton : MonoBehaviour { }

/// <summary>Runs its onPress delegates when its object is pressed, its onRelease ones when let go.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
}

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;

	public static void Add(List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate { callback = callback }); }

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list) { d.callback(); }
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
	public bool submitOnUnselect;

	public override string ToString() { return "UIInput \"" + value + "\""; }
}

public class UIRoot : MonoBehaviour
{
	public bool fitWidth = true;

	public void UpdateScale(bool updateAnchors) { }
}

/// <summary>Fades the alpha of the widget on its object to a value over a time.</summary>
public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	public float delay;
	float elapsed;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.alpha : 1f;
		tween.to = alpha;
		tween.duration = duration;
		tween.delay = delay;
		tween.elapsed = 0f;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration <= 0 ? 1f : Mathf.Clamp((elapsed - delay) / duration, 0f, 1f);
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) { widget.alpha = Mathf.Lerp(from, to, t); }
		if (t >= 1f) { enabled = false; }
	}
}

public static class NGUITools
{
	/// <summary>Takes every child off the transform and destroys it.</summary>
	public static void DestroyChildren(Transform t)
	{
		foreach (Transform child in t) {
			child.SetParent(null, false);
			Object.Destroy(child.gameObject);
		}
	}
}

public static class NGUIMath
{
	/// <summary>The world-space box around the widgets at and below t.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		bool any = false;
		Vector3 min = t.position, max = t.position;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>()) {
			Vector3 half = Vector3.Scale(new Vector3(w.width, w.height, 0), w.transform.lossyScale) * 0.5f;
			Vector3 lo = w.transform.position - half, hi = w.transform.position + half;
			if (!any) { min = lo; max = hi; any = true; }
			min = new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), Mathf.Min(min.z, lo.z));
			max = new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), Mathf.Max(max.z, hi.z));
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
