/*
 * Wraps one NLua state per LuaManager. Every call form goes through Call, which resolves a
 * possibly dotted name with GetFunction, trims the arguments to argCount, logs missing functions
 * and Lua errors instead of throwing, and sizes the result array.
 */
using System;
using System.Text;
using NLua;
using NLua.Exceptions;

// 旧的Lua接口命名空间，"using LuaInterface;"的文件通过全局别名使用NLua.LuaTable
namespace LuaInterface
{
}

/// <summary>
/// Lua虚拟机：执行Lua代码，按名字调用Lua函数，名字可以带表路径，如"ChatPanel.AddEmotionChat"
/// </summary>
public class LuaManager : Singleleton<LuaManager>
{
	private Lua _lua;

	public LuaManager()
	{
		_lua = new Lua();
		// 聊天等文字带中文
		_lua.State.Encoding = Encoding.UTF8;
	}

	/// <summary>
	/// 执行Lua代码（ResourceManager.GetLua加载的脚本文本），返回代码的返回值
	/// </summary>
	public object[] DoString(string code)
	{
		return _lua.DoString(code);
	}

	/// <summary>
	/// 传入args的前argCount个参数，返回全部结果
	/// </summary>
	public object[] CallLuaFunction(string name, int argCount, params object[] args)
	{
		return Call(name, -1, argCount, args);
	}

	/// <summary>
	/// 传入args的前argCount个参数，结果截取或补null到resultCount个
	/// </summary>
	public object[] CallLuaFunction(string name, int resultCount, int argCount, params object[] args)
	{
		return Call(name, resultCount, argCount, args);
	}

	public object[] CallLuaFunctionWithStrParam(string name, string param)
	{
		return Call(name, -1, 1, new object[] { param });
	}

	/// <summary>
	/// 调用不带参数的全局函数，如"collectgarbage"
	/// </summary>
	public object[] CallGlobalLuaFunction(string name)
	{
		return Call(name, -1, 0, null);
	}

	private object[] Call(string name, int resultCount, int argCount, object[] args)
	{
		object[] results = null;
		LuaFunction func = GetFunction(name);
		if (func == null)
		{
			Log.Error("Lua函数不存在：" + name);
		}
		else
		{
			// Example: argCount 3 with two args passes two of them; a negative argCount or null
			// args passes none.
			object[] callArgs = new object[Math.Max(0, Math.Min(argCount, args == null ? 0 : args.Length))];
			if (callArgs.Length > 0)
				Array.Copy(args, callArgs, callArgs.Length);
			try
			{
				results = func.Call(callArgs);
			}
			catch (LuaException e)
			{
				Log.Error("Lua函数出错：" + name + "\n" + e.Message);
			}
		}
		// A missing function or a failed call yields an empty array, so callers never get null.
		if (results == null)
			results = new object[0];
		// Example: resultCount 2 with one result gives the result and then null; with three
		// results it gives the first two; -1 keeps all of them.
		if (resultCount >= 0 && results.Length != resultCount)
			Array.Resize(ref results, resultCount);
		return results;
	}

	/// <summary>
	/// 按"."逐级查表，路径中途不是表或找不到时返回null
	/// </summary>
	private LuaFunction GetFunction(string name)
	{
		string[] parts = name.Split('.');
		object obj = _lua[parts[0]];
		for (int i = 1; i < parts.Length; i++)
		{
			LuaTable table = obj as LuaTable;
			// Example: ChatPanel.AddEmotionChat reads the global ChatPanel and then its
			// AddEmotionChat field; if ChatPanel is not a table, every later step stays null.
			obj = table == null ? null : table[parts[i]];
		}
		return obj as LuaFunction;
	}
}
