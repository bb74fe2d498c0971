// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): components, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Started;
		internal bool m_StartQueued;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.m_Transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		internal override string GetName()
		{
			return m_GameObject.m_Name;
		}

		internal override void SetName(string value)
		{
			m_GameObject.m_Name = value;
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			m_GameObject.GetComponentsInChildren(includeInactive, result);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// Enabling calls OnEnable (and later Start), disabling calls OnDisable; coroutines keep running.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (m_Destroyed || !m_Awoken)
				{
					return;
				}
				if (value)
				{
					if (m_GameObject.activeInHierarchy)
					{
						EngineLoop.Activate(this);
					}
				}
				else
				{
					EngineLoop.Disable(this);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// Only a parameterless method of that name is found here, and the result is cast
			// straight to IEnumerator. Unity's string form also has an overload that passes one
			// argument, and Unity can stop such a coroutine by name with StopCoroutine(string),
			// which this stub lacks.
			return StartCoroutine((IEnumerator)MessageTable.Call(this, MessageTable.Find(GetType(), methodName, Type.EmptyTypes), null));
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
			{
				Coroutine.Stop(this, routine);
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				Coroutine.Stop(this, routine);
			}
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this, null);
		}

		// Invoke timers run in scaled time, reach private methods and outlive disabling/deactivation.
		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}
