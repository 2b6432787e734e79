// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJNI): calls go to C# stand-ins of the Java classes, found by their [JavaClass] name, and
// are matched by method name and argument count. A Java object that a call gives back comes
// wrapped in an AndroidJavaObject, as over JNI.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object m_Instance;
        internal Type m_Class;

        internal AndroidJavaObject(object instance)
        {
            m_Instance = instance;
            m_Class = instance.GetType();
        }

        protected AndroidJavaObject(Type type) { m_Class = type; }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = Lookup(className);
            object[] a = Unwrap(args);
            // Constructors here, and methods in Invoke, are picked by argument count alone, and
            // the first match wins; Unity instead chooses by a JNI signature built from the
            // arguments' types.
            ConstructorInfo ctor = m_Class.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == a.Length);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " takes " + a.Length + " arguments");
            m_Instance = ctor.Invoke(a);
        }

        internal static Type Lookup(string className)
        {
            Type t = typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(x =>
                x.GetCustomAttributes(typeof(JavaClassAttribute), false).Cast<JavaClassAttribute>().Any(j => j.Name == className));
            if (t == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return t;
        }

        static object[] Unwrap(object[] args) =>
            (args ?? new object[0]).Select(a => a is AndroidJavaObject o && !(a is AndroidJavaProxy) ? o.m_Instance : a).ToArray();

        static object Wrap(object result, Type wanted)
        {
            if (result == null || wanted == typeof(void)) return null;
            if (wanted == typeof(AndroidJavaObject)) return result as AndroidJavaObject ?? new AndroidJavaObject(result);
            return Convert.ChangeType(result, wanted);
        }

        internal static object Invoke(Type type, object target, string method, object[] args, Type wanted)
        {
            object[] a = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo m = type.GetMethods(flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == a.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + method);
            object[] converted = a.Select((v, i) => v == null || m.GetParameters()[i].ParameterType.IsInstanceOfType(v)
                ? v : Convert.ChangeType(v, m.GetParameters()[i].ParameterType)).ToArray();
            try { return Wrap(m.Invoke(target, converted), wanted); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        public void Call(string methodName, params object[] args) => Invoke(m_Class, m_Instance, methodName, args, typeof(void));
        public T Call<T>(string methodName, params object[] args) => (T)Invoke(m_Class, m_Instance, methodName, args, typeof(T));
        public T CallStatic<T>(string methodName, params object[] args) => (T)Invoke(m_Class, null, methodName, args, typeof(T));

        public T GetStatic<T>(string fieldName)
        {
            PropertyInfo p = m_Class.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (p != null) return (T)Wrap(p.GetValue(null), typeof(T));
            FieldInfo f = m_Class.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            return (T)Wrap(f.GetValue(null), typeof(T));
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it deletes the Java object's global JNI reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Lookup(className)) { }
    }

    /// <summary>A C# object standing for a Java interface; the Java side calls its methods by name.</summary>
    public class AndroidJavaProxy : AndroidJavaObject
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) : base(typeof(AndroidJavaProxy)) { this.javaInterface = javaInterface; m_Instance = this; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new AndroidJavaException("No such proxy method: " + methodName);
            object r = m.Invoke(this, args);
            return r == null ? null : r as AndroidJavaObject ?? new AndroidJavaObject(r);
        }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Always returns 0 here and attaches nothing; in Unity it attaches the calling thread to
        /// the Java VM.
        /// </summary>
        public static int AttachCurrentThread() => 0;
    }
}
