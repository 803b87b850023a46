/*
 * Static front for game logging that drops each call unless the flag for its level is on, and
 * otherwise sends the message both to the shared record and to the Unity console. The params
 * overloads first join their arguments into one message, and console lines get a time-of-day
 * prefix.
 */
using System;
using UnityEngine;
using Engine;
using System.Text;

public class Logger
{
	/// <summary>
	/// All three flags start false, so nothing is logged until some code turns them on.
	/// </summary>
	public static bool enableLog = false;
	public static bool enableWarnLog = false;
	public static bool enableErrorLog = false;
	
	public static IRecord record = new GameLogger ();

	#region 外部接口
	public static void Log(string msg)
    {
		if (enableLog)
        {
			record.Log(msg);
			Debug.Log(TimeFormat(msg));
		}
	}

	public static void Log(params object[] args)
    {
		if (enableLog)
        {
			StringBuilder sb = new StringBuilder ();
			foreach (object obj in args)
            {
				// Each argument is followed by a space: ("hp", 3) gives "hp 3 ". A null argument
				// gives an empty word.
				sb.Append (obj+" ");
			}
			string msg = sb.ToString();
			record.Log(msg);
			Debug.Log(TimeFormat(msg));
		}
	}

	/// <summary>
	/// 简单显示Error信息
	/// </summary>
	/// <param name="msg"></param>
	public static void LogError(string msg)
    {
		if (enableErrorLog)
        {
			record.LogError(msg);
			Debug.LogError(TimeFormat(msg));
		}
	}

    public static void LogError(params object[] args)
    {
        if (enableErrorLog) 
        {
            StringBuilder sb = new StringBuilder ();
            foreach (object obj in args)
            {
                sb.Append (obj+" ");
            }
            string msg = sb.ToString();
            record.LogError(msg);
            Debug.LogError(TimeFormat(msg));
        }
    }
    
	public static void LogError(string msg, Exception ex)
    {
		if (enableErrorLog)
        {
			// The message, the exception text and the stack trace are joined on separate lines and
			// passed to the string overload, which checks the flag again before writing.
			LogError(msg + "\n错误类型：" + ex.Message + "\n详细信息：\n" + ex.StackTrace);
		}
	}
	public static void LogWarn(string msg)
    {
		if (enableWarnLog)
        {
			record.LogWarn(msg);
			Debug.LogWarning(TimeFormat(msg));
		}
	}

    public static void LogWarn(params object[] args)
    {
        if (enableWarnLog) 
        {
            StringBuilder sb = new StringBuilder ();
            foreach (object obj in args)
            {
                sb.Append (obj+" ");
            }
            string msg = sb.ToString();
            record.LogWarn(msg);
            Debug.LogWarning(TimeFormat(msg));
        }
    }
	#endregion
    
	static string TimeFormat(string msg)
    {
		// Produces, for example, "[14:05:09.123]hp 3 ": the time of day with milliseconds and no
		// date, followed directly by the message with no space between them.
		return "["+System.DateTime.Now.ToString("HH:mm:ss.fff")+"]" + msg;
	}
}
