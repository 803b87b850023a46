// Replaces the HTMLEngine library's Unity logger: engine messages go to the Unity console.
using UnityEngine;

namespace HTMLEngine.Unity3D
{
	public class Unity3DLogger : HtLogger
	{
		public override void Log(HtLogLevel level, string message)
		{
			if (level == HtLogLevel.Error) Debug.LogError(message);
			else if (level == HtLogLevel.Warning) Debug.LogWarning(message);
			else Debug.Log(message);
		}
	}
}
