// Stand-in for NGUI (Tasharen Entertainment's UI asset): tweens. A playing tween does not animate
// here: at its first Update after it is enabled or played (and its delay is over) it jumps to its
// end (the `to` value forward, the `from` value in reverse), runs onFinished once and disables
// itself, as a finished NGUI tween does. The ends are the same for every easing method, so `method`
// is kept and not applied.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut }

	public Method method = Method.Linear;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[SerializeField] float mFactor;
	[SerializeField] bool mForward = true;
	bool mStarted;
	float mStartTime;
	int mPlays;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	protected virtual void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;
		int plays = mPlays;
		mFactor = mForward ? 1f : 0f;
		Sample(mFactor, true);
		EventDelegate.Execute(onFinished);
		// A handler that played the tween again keeps it running.
		if (plays == mPlays) enabled = false;
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void Play(bool forward)
	{
		mForward = forward;
		mStarted = false;
		mPlays++;
		enabled = true;
	}

	// Back to the start of the current direction, applied now; it plays again when next played.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public virtual void SetStartToCurrentValue() { }
	public virtual void SetEndToCurrentValue() { }

	// The object's tween of that type (added if missing), set to play forward from the start; the
	// duration is not kept, tweens jump to their end here.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.Peek<T>(go);
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.mPlays++;
		comp.enabled = true;
		return comp;
	}
}

// Tweens the alpha of the object's UIRect (widget or panel).
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[SerializeField] float mAlpha = 1f;

	UIRect rect
	{
		get
		{
			UIRect r = NGUITools.Peek<UIRect>(gameObject);
			if (r == null) { UIRect[] rs = GetComponentsInChildren<UIRect>(true); if (rs.Length > 0) r = rs[0]; }
			return r;
		}
	}

	public float value
	{
		get { UIRect r = rect; return r != null ? r.alpha : mAlpha; }
		set { mAlpha = value; UIRect r = rect; if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

// Tweens the colour of the object's widget.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[SerializeField] Color mColor = Color.white;

	UIWidget widget
	{
		get
		{
			UIWidget w = NGUITools.Peek<UIWidget>(gameObject);
			if (w == null) { UIWidget[] ws = GetComponentsInChildren<UIWidget>(true); if (ws.Length > 0) w = ws[0]; }
			return w;
		}
	}

	public Color value
	{
		get { UIWidget w = widget; return w != null ? w.color : mColor; }
		set { mColor = value; UIWidget w = widget; if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

// Tweens the object's local position.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public override void SetStartToCurrentValue() { from = value; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
