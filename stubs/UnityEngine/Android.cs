// Stands in for the Unity engine: the Android Java bridge, recording every call and doing nothing else.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class AndroidJavaCall
{
    public string className;
    public string method;
    public object[] args;
}

public class AndroidJavaObject : IDisposable
{
    public static List<AndroidJavaCall> calls = new List<AndroidJavaCall>();
    public string className { get; private set; }

    public AndroidJavaObject(string className, params object[] args) => this.className = className;

    void Record(string method, object[] args) => calls.Add(new AndroidJavaCall { className = className, method = method, args = args ?? new object[0] });
    public void Call(string methodName, params object[] args) => Record(methodName, args);
    // an object field gives an object named after class and field
    public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
