// Stand-in for UnityEngine.Events (Unity engine): UnityEvent, UnityEvent<T0>, UnityAction; listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Holds runtime listeners only. Unity's events also keep persistent listeners set up in
		/// the Inspector and call them on Invoke, which this stub does not model.
		/// </summary>
		internal readonly List<Delegate> m_Calls = new List<Delegate>();

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		internal void Remove(Delegate call)
		{
			m_Calls.RemoveAll(d => d.Equals(call));
		}

		// Instantiate's copy: same listeners, those aimed at objects inside the copied tree re-aimed at their copies.
		internal UnityEventBase CloneWith(Dictionary<object, object> map)
		{
			UnityEventBase copy = (UnityEventBase)SerializationRules.New(GetType());
			foreach (Delegate call in m_Calls)
			{
				copy.m_Calls.Add(call.Target is Object target && map.TryGetValue(target, out object moved)
					? Delegate.CreateDelegate(call.GetType(), moved, call.Method)
					: call);
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in m_Calls.ToArray())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in m_Calls.ToArray())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
