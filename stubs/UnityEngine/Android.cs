// Stand-in of the Unity engine (UnityEngine): the bridge to Android's Java classes. The device is not here:
// each call is logged, and answers the default (an object handle for an object, else null, 0 or false).
using System;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		protected string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string method, params object[] args) { Log(method, args); }
		public T Call<T>(string method, params object[] args) { Log(method, args); return Answer<T>(method); }
		public T Get<T>(string field) { return Answer<T>(field); }
		public T GetStatic<T>(string field) { return typeof(T) == typeof(string) ? (T)(object)field : Answer<T>(field); }	// a constant: its name
		public void CallStatic(string method, params object[] args) { Log(method, args); }
		public T CallStatic<T>(string method, params object[] args) { Log(method, args); return Answer<T>(method); }
		public void Dispose() { }
		void Log(string method, object[] args)
		{
			Debug.Log("[Android] " + className + "." + method + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
		}
		T Answer<T>(string member)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
			return default(T);
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
