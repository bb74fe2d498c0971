using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Debug multiplier applied on top of the game's time scale; 1 leaves time as it is.
	/// </summary>
	public class TimeScaleCheater : MonoBehaviour
	{
		[SerializeField]
		private float _timeScale = 1f;

		public event System.EventHandler TimeScaleChanged;

		public float TimeScale
		{
			get { return _timeScale; }
			set
			{
				if (_timeScale == value)
				{
					return;
				}
				_timeScale = value;
				TimeScaleChanged.Notify(this);
			}
		}
	}
}
