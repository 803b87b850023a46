// Replaces the iTween add-on: MoveTo / RotateTo add a tween component that takes the object's world
// position or rotation (euler angles, each turning the short way) to the target over "time" seconds
// (default 1), linearly, on unscaled time when "ignoretimescale" is true. A new tween of
// the same kind on the same object replaces the running one; a finished tween removes itself.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Only linear easing is asked for.
	public enum EaseType { linear }

	bool mRotate;
	Vector3 mFrom, mTo;
	float mTime = 1f, mElapsed;
	bool mUnscaled;

	// Pairs of name and value: Hash("time", 1f, "position", p).
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false, target.transform.position, (Vector3)args["position"]);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true, target.transform.eulerAngles, (Vector3)args["rotation"]);
	}

	static void Launch(GameObject target, Hashtable args, bool rotate, Vector3 from, Vector3 to)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.mRotate == rotate) { old.enabled = false; Destroy(old); }
		iTween t = target.AddComponent<iTween>();
		t.mRotate = rotate;
		t.mFrom = from;
		t.mTo = to;
		if (rotate)
			t.mTo = from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z));
		if (args.ContainsKey("time")) t.mTime = System.Convert.ToSingle(args["time"]);
		if (args.ContainsKey("ignoretimescale")) t.mUnscaled = (bool)args["ignoretimescale"];
	}

	void Update()
	{
		mElapsed += mUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		float f = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		Vector3 v = mFrom + (mTo - mFrom) * f;
		if (mRotate) transform.eulerAngles = v;
		else transform.position = v;
		if (f >= 1f) Destroy(this);
	}

	// Signed angle from a to b in -180..180.
	static float Turn(float a, float b)
	{
		return ((b - a) % 360f + 540f) % 360f - 180f;
	}
}
