// Stand-in for the Boo.Lang runtime (the generator base classes the compiled UnityScript routines run
// on, Hash, RuntimeServices.Coerce) and UnityScript.Lang.UnityRuntimeServices.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public class Hash : Hashtable { }

	[Serializable]
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	[Serializable]
	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
	{
		protected T _current;
		protected int _state;

		public T Current { get { return _current; } }
		object IEnumerator.Current { get { return _current; } }
		public abstract bool MoveNext();
		public void Reset() { throw new NotSupportedException(); }
		public void Dispose() { }

		protected bool Yield(int state, T value)
		{
			_state = state;
			_current = value;
			return true;
		}
		protected bool YieldDefault(int state)
		{
			_state = state;
			_current = default(T);
			return true;
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			return Convert.ChangeType(value, toType);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			return obj is IEnumerator ? (IEnumerator)obj : ((IEnumerable)obj).GetEnumerator();
		}
		// Writes an element back while a collection is walked; a transform's children need no write.
		public static void Update(IEnumerator e, object newValue) { }
	}
}
