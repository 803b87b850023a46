// Stands in for the Unity engine: the Android Java bridge, recording every call and doing nothing else.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class AndroidJavaCall
{
    public string className;
    public string method;
    public object[] args;
    public override string ToString() => className + "." + method + "(" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString())) + ")";
}

public class AndroidJavaObject : IDisposable
{
    public static List<AndroidJavaCall> calls = new List<AndroidJavaCall>();
    public string className { get; private set; }
    public object[] constructorArgs { get; private set; }

    public AndroidJavaObject(string className, params object[] args) { this.className = className; constructorArgs = args; }

    void Record(string method, object[] args) { calls.Add(new AndroidJavaCall { className = className, method = method, args = args ?? new object[0] }); }
    public void Call(string methodName, params object[] args) => Record(methodName, args);
    public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
    public void CallStatic(string methodName, params object[] args) => Record(methodName, args);
    public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
    public T Get<T>(string fieldName) => Field<T>(fieldName);
    public T GetStatic<T>(string fieldName) => Field<T>(fieldName);
    T Field<T>(string fieldName)
    {
        if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        return default(T);
    }
    public void Set<T>(string fieldName, T val) { }
    public void SetStatic<T>(string fieldName, T val) { }
    public IntPtr GetRawObject() => IntPtr.Zero;
    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
