// Stand-in for Klak Wiring (Keijiro's node wiring for Unity): NodeBase with its serializable events, the Inlet/Outlet markers and the FloatOut and ButtonInput nodes.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Klak.Wiring
{
	/// <summary>Marks a method or property setter that a wire may call.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public class InletAttribute : Attribute
	{
	}

	/// <summary>Marks an event field that wires listen to.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class OutletAttribute : Attribute
	{
	}

	public class NodeBase : MonoBehaviour
	{
		[Serializable]
		public class VoidEvent : UnityEvent
		{
		}

		[Serializable]
		public class FloatEvent : UnityEvent<float>
		{
		}

		[Serializable]
		public class StringEvent : UnityEvent<string>
		{
		}
	}

	/// <summary>Passes every value set on input to its outlet.</summary>
	public class FloatOut : NodeBase
	{
		[SerializeField, Outlet]
		public FloatEvent floatEvent = new FloatEvent();

		[Inlet]
		public float input
		{
			set { floatEvent.Invoke(value); }
		}
	}

	/// <summary>The node a Klak.UI.Button drives: press and release fire their outlets.</summary>
	public class ButtonInput : NodeBase
	{
		[SerializeField, Outlet]
		public VoidEvent buttonDownEvent = new VoidEvent();

		[SerializeField, Outlet]
		public VoidEvent buttonUpEvent = new VoidEvent();

		public void ButtonDown()
		{
			buttonDownEvent.Invoke();
		}

		public void ButtonUp()
		{
			buttonUpEvent.Invoke();
		}
	}
}
