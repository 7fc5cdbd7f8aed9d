// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (UnityEngine): Java classes resolve to C# stand-ins of the same full name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        const BindingFlags Static = BindingFlags.Public | BindingFlags.Static;
        internal readonly Type type;
        internal readonly object instance;

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Wrap<ReturnType>(Invoke(methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            FieldInfo field = type.GetField(fieldName, Static);
            PropertyInfo property = type.GetProperty(fieldName, Static);
            if (field == null && property == null)
                throw new Exception("java.lang.NoSuchFieldError: no static field \"" + fieldName + "\" in class " + type.FullName);
            return Wrap<FieldType>(field != null ? field.GetValue(null) : property.GetValue(null));
        }

        object Invoke(string methodName, object[] args)
        {
            // AndroidJavaObject arguments reach the stand-in as the objects they wrap.
            object[] values = (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();
            // Picks the first static method whose parameter types accept the runtime values, not a
            // Java signature as Unity's JNI lookup does.
            MethodInfo method = type.GetMethods(Static).FirstOrDefault(m => m.Name == methodName && Fits(m.GetParameters(), values));
            // Lookup failures throw a plain Exception with the Java error text, where Unity throws
            // AndroidJavaException.
            if (method == null)
                throw new Exception("java.lang.NoSuchMethodError: no static method \"" + methodName + "\" in class " + type.FullName);
            return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        static bool Fits(ParameterInfo[] parameters, object[] values)
        {
            if (parameters.Length != values.Length)
                return false;
            for (int i = 0; i < values.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                if (values[i] == null ? p.IsValueType : !p.IsInstanceOfType(values[i]))
                    return false;
            }
            return true;
        }

        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && value != null)
                return (T)(object)new AndroidJavaObject(value.GetType(), value);
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null)
        {
        }

        static Type Find(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            return type;
        }
    }
}
