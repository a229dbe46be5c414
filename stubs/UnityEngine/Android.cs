// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: the device's Java side; every call is recorded; a payment call answers unpaid.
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
            // A payment plug-in reports back to the object "MainManager", as the device does: unpaid.
            if (methodName == "uucunPay" || methodName == "alipayPay")
            {
                GameObject receiver = GameObject.Find("MainManager");
                if (receiver != null) receiver.SendMessage(AndroidJavaClass.PaymentAnswer, "", SendMessageOptions.DontRequireReceiver);
            }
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
        // What a payment plug-in answers: "OnFailed" (unpaid). Only a test may set "OnSucceed".
        public static string PaymentAnswer = "OnFailed";

        public AndroidJavaClass(string className) : base(className) { Calls.Add(new JavaCall(className, null, new object[0])); }
    }
}
