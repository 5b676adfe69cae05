// Stand-in for the engine's UnityScript runtime: the members that the converted scripts call.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	// A list, as the UnityScript Array.
	[Serializable]
	public class Array : ArrayList
	{
		public Array() { }
		public Array(params object[] items) : base(items) { }

		public int length { get { return Count; } }
		public void push(object item) { Add(item); }
		public void Push(object item) { Add(item); }

		public static implicit operator Array(System.Array items)
		{
			Array array = new Array();
			foreach (object item in items) array.Add(item);
			return array;
		}
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value); }
	}

	public static class UnityRuntimeServices
	{
		// The overload is picked from the arguments' runtime types.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			return Boo.Lang.Runtime.RuntimeServices.Invoke(target, name, args);
		}
	}
}
