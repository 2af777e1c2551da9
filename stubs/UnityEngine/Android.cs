// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper). Each
// Java class is a C# stand-in class in stubs/Android whose full name is the Java name ('$' for a
// nested class becomes a nested C# class): calls, fields and statics are handed to it by name.
// A Java class with no stand-in throws, as on a phone that lacks it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<IntPtr, object> s_handles = new Dictionary<IntPtr, object>();
		static long s_nextHandle = 1;

		protected readonly Type m_class;
		internal readonly object m_instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_class = FindClass(className);
			var unwrapped = Unwrap(args ?? new object[0]);
			var ctor = m_class.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == unwrapped.Length);
			if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " taking " + unwrapped.Length + " arguments");
			m_instance = ctor.Invoke(Convert(unwrapped, ctor.GetParameters()));
		}

		protected AndroidJavaObject(Type type) { m_class = type; }

		/// <summary>Wraps a stand-in instance as the Java object the game sees.</summary>
		public AndroidJavaObject(object instance) { m_instance = instance; m_class = instance.GetType(); }

		internal static Type FindClass(string className)
		{
			var name = className.Replace('/', '.').Replace('$', '+');
			var type = typeof(AndroidJavaObject).Assembly.GetType(name, false);
			if (type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return type;
		}

		static object[] Unwrap(object[] args)
		{
			return args.Select(a => a is AndroidJavaObject o ? o.m_instance : a).ToArray();
		}

		static object[] Convert(object[] args, ParameterInfo[] ps)
		{
			var result = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				var t = ps[i].ParameterType;
				var a = args[i];
				result[i] = a == null || t.IsInstanceOfType(a) ? a : t.IsPrimitive ? System.Convert.ChangeType(a, t) : a;
			}
			return result;
		}

		static object Wrap(object value, Type wanted)
		{
			if (wanted == typeof(AndroidJavaObject)) return value == null ? null : value as AndroidJavaObject ?? new AndroidJavaObject(value);
			if (value == null || wanted.IsInstanceOfType(value)) return value;
			return System.Convert.ChangeType(value, wanted);
		}

		object Invoke(bool isStatic, string methodName, object[] args)
		{
			var unwrapped = Unwrap(args ?? new object[0]);
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			// Methods are matched by name and argument count only, and the first match wins,
			// unlike Unity, which matches the JNI signature built from the arguments' types.
			var method = m_class.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == unwrapped.Length);
			if (method == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + m_class.FullName + "." + methodName);
			try
			{
				return method.Invoke(isStatic ? null : m_instance, Convert(unwrapped, method.GetParameters()));
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		object Field(bool isStatic, string fieldName)
		{
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			var f = m_class.GetField(fieldName, flags);
			if (f != null) return f.GetValue(isStatic ? null : m_instance);
			var p = m_class.GetProperty(fieldName, flags);
			if (p != null) return p.GetValue(isStatic ? null : m_instance);
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + m_class.FullName + "." + fieldName);
		}

		public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(false, methodName, args), typeof(T)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(true, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(true, methodName, args), typeof(T)); }
		public T Get<T>(string fieldName) { return (T)Wrap(Field(false, fieldName), typeof(T)); }
		public T GetStatic<T>(string fieldName) { return (T)Wrap(Field(true, fieldName), typeof(T)); }

		public IntPtr GetRawObject()
		{
			// Each call hands out a new handle number, unlike Unity, which returns the object's
			// JNI reference.
			var handle = new IntPtr(s_nextHandle++);
			s_handles[handle] = m_instance;
			return handle;
		}
		internal static object FromHandle(IntPtr handle) { object o; s_handles.TryGetValue(handle, out o); return o; }

		/// <summary>
		/// Releases nothing in this stub, unlike Unity, which frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className)) { }
	}

	public static class AndroidJNIHelper
	{
		public static T ConvertFromJNIArray<T>(IntPtr array)
		{
			var o = AndroidJavaObject.FromHandle(array);
			if (o is T t) return t;
			if (o is System.Collections.IEnumerable e && typeof(T) == typeof(string[])) return (T)(object)e.Cast<object>().Select(x => x?.ToString()).ToArray();
			return default(T);
		}
	}
}
