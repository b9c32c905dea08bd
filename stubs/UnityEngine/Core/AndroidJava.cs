// Stand-in for the Unity engine: AndroidJavaObject/AndroidJavaClass/AndroidJavaProxy. No Java here: calls return defaults,
// unless the host registered a handler for the Java class name (AndroidJavaClass.Register).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly Dictionary<string, Func<string, object[], object>> s_handlers = new Dictionary<string, Func<string, object[], object>>();
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args) { m_className = className; }
        internal string ClassName => m_className;

        protected object Dispatch(string member, object[] args)
        {
            if (m_className != null && s_handlers.TryGetValue(m_className, out var h)) return h(member, args ?? new object[0]);
            return null;
        }
        internal static T As<T>(object v)
        {
            if (v == null) return default;
            if (v is T t) return t;
            try { return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { return default; }
        }

        public void Call(string methodName, params object[] args) => Dispatch(methodName, args);
        public T Call<T>(string methodName, params object[] args) => As<T>(Dispatch(methodName, args));
        public void CallStatic(string methodName, params object[] args) => Dispatch(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Dispatch(methodName, args));
        public T Get<T>(string fieldName) => As<T>(Dispatch(fieldName, new object[0]));
        public void Set<T>(string fieldName, T val) => Dispatch(fieldName, new object[] { val });
        public T GetStatic<T>(string fieldName) => As<T>(Dispatch(fieldName, new object[0]));
        public void SetStatic<T>(string fieldName, T val) => Dispatch(fieldName, new object[] { val });
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>Host hook: answers calls on the Java class <paramref name="className"/> (static and instance calls,
        /// field gets/sets) with handler(memberName, args); the result is converted to the type the caller asks for.
        /// A null handler removes the registration.</summary>
        public static void Register(string className, Func<string, object[], object> handler)
        {
            if (handler == null) s_handlers.Remove(className);
            else s_handlers[className] = handler;
        }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}
