// Stand-in for Klak UI (Keijiro's UI controls for Klak Wiring): Button driving a ButtonInput node, Knob holding its range.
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

	public class Knob : Selectable
	{
		public float maxValue = 1f;
	}
}
