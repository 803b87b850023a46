// Replaces the HTMLEngine library's Unity logger: the engine's messages (warnings) go to the Unity console.
using UnityEngine;

namespace HTMLEngine.Unity3D
{
	public class Unity3DLogger : HtLogger
	{
		public override void Log(HtLogLevel level, string message)
		{
			Debug.LogWarning(message);
		}
	}
}
