// Replaces NGUI's UITweener with TweenScale and TweenPosition: an enabled tweener moves its factor
// from 0 to 1 over `duration` seconds (after `delay`), each frame in Update, and applies
// from + (to - from) * value, where value = animationCurve(ease(factor)).
// Style Once, the only one: the tweener stops at the end and disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	// Eases use a 4th power instead of a square.
	public bool steeperCurves;
	public int tweenGroup;

	float mFactor;
	bool mStarted;
	float mDelayLeft;

	public void PlayForward()
	{
		enabled = true;
	}

	// Back to the start (delay included) and the start value applied at once.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = 0f;
		Sample(mFactor);
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}
		mFactor = Mathf.Clamp01(mFactor + (duration > 0f ? dt / duration : 1f));
		Sample(mFactor);
		if (mFactor >= 1f) enabled = false;
	}

	void Sample(float factor)
	{
		float v = method == Method.EaseIn ? Mathf.Pow(factor, steeperCurves ? 4f : 2f) : factor;
		if (animationCurve != null) v = animationCurve.Evaluate(v);
		OnUpdate(v);
	}

	protected abstract void OnUpdate(float value);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	// There is no table layout in this replacement; the flag is only carried along.
	public bool updateTable;

	protected override void OnUpdate(float value)
	{
		transform.localScale = from + (to - from) * value;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate(float value)
	{
		Vector3 p = from + (to - from) * value;
		if (worldSpace) transform.position = p;
		else transform.localPosition = p;
	}
}
