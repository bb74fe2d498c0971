using UnityEngine;

namespace Klak.Wiring
{
	/// <summary>
	/// Eases its output towards the last input at Speed (exponentially, per second); Stop holds the
	/// output where it is until the next input.
	/// </summary>
	[AddComponentMenu("Klak/Wiring/Filter/Stoppable Float Filter")]
	public class StoppableFloatFilter : NodeBase
	{
		[SerializeField]
		private float _speed = 2f;

		/// <summary>
		/// The output before the first input.
		/// </summary>
		[SerializeField]
		private float _value;

		[SerializeField, Outlet]
		private FloatEvent _outputEvent = new FloatEvent();

		private float _target;
		private bool _isMoving;

		[Inlet]
		public float input
		{
			set
			{
				_target = value;
				_isMoving = true;
			}
		}

		[Inlet]
		public void Stop()
		{
			_isMoving = false;
		}

		private void Update()
		{
			if (!_isMoving)
			{
				return;
			}
			_value = Mathf.Lerp(_target, _value, Mathf.Exp(-_speed * Time.deltaTime));
			if (Mathf.Abs(_target - _value) < 0.001f)
			{
				_value = _target;
				_isMoving = false;
			}
			_outputEvent.Invoke(_value);
		}
	}
}
