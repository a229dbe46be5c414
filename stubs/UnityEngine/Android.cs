// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: the device's Java side; every call is recorded, nothing else happens.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public string className { get; private set; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidJavaClass.Calls.Add(new AndroidJavaClass.JavaCall(className, methodName, args ?? new object[0]));
        }
        public void Call(string methodName, params object[] args)
        {
            AndroidJavaClass.Calls.Add(new AndroidJavaClass.JavaCall(className, methodName, args ?? new object[0]));
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public sealed class JavaCall
        {
            public readonly string ClassName, Method;
            public readonly object[] Args;
            public JavaCall(string className, string method, object[] args) { ClassName = className; Method = method; Args = args; }
            public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Args) + ")"; }
        }

        // Every `new AndroidJavaClass(name)` (Method = null) and every CallStatic, in order.
        public static readonly List<JavaCall> Calls = new List<JavaCall>();

        public AndroidJavaClass(string className) : base(className) { Calls.Add(new JavaCall(className, null, new object[0])); }
    }
}
