// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): a device that prints every call.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string name;

        public AndroidJavaObject(string className, params object[] args) { name = className; }

        public void Call(string methodName, params object[] args) => Print(methodName, args);
        public T Call<T>(string methodName, params object[] args) { Print(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Print(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Print(methodName, args); return Answer<T>(methodName); }

        /// <summary>
        /// Unlike Unity, which reads the Java static field, this gives the field's own name for a
        /// string and a new object named after it for an AndroidJavaObject. Other types get
        /// default.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(fieldName);
            return default;
        }

        public void Dispose() { }

        void Print(string methodName, object[] args) =>
            Host.Print("android: " + name + "." + methodName + "(" + string.Join(", ", (args ?? new object[] { null }).Select(Show)) + ")");

        static string Show(object arg) => arg switch
        {
            null => "null",
            AndroidJavaObject o => o.name,
            bool b => b ? "true" : "false",
            _ => Convert.ToString(arg, CultureInfo.InvariantCulture),
        };

        // No other app is installed, so there is no launch intent for any package.
        static T Answer<T>(string methodName)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && methodName != "getLaunchIntentForPackage")
                return (T)(object)new AndroidJavaObject(methodName);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
