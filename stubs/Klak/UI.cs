// Stand-in for Klak UI (Keijiro's UI controls for Klak Wiring): Button driving a ButtonInput node, Knob sending its value to a FloatOut node.
using UnityEngine;
using UnityEngine.UI;

namespace Klak.UI
{
	/// <summary>A click presses and releases the target node.</summary>
	public class Button : Selectable, IHostClickable
	{
		public Klak.Wiring.ButtonInput target;

		void IHostClickable.HostClick()
		{
			if (target != null)
			{
				target.ButtonDown();
				target.ButtonUp();
			}
		}
	}

	/// <summary>
	/// A turned knob: its value stays within minValue..maxValue and goes to the target node's input when
	/// the knob starts and whenever it changes.
	/// </summary>
	public class Knob : Selectable
	{
		public float minValue;
		public float maxValue = 1f;
		public Klak.Wiring.FloatOut target;

		[SerializeField] private float _value;

		public float value
		{
			get { return _value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (value == _value)
					return;
				_value = value;
				Send();
			}
		}

		protected override void Start()
		{
			base.Start();
			Send();
		}

		private void Send()
		{
			if (target != null)
				target.input = _value;
		}
	}
}
