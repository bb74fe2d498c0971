using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// A looped effect with its volume in each LoopedSfxMode.
	/// </summary>
	[System.Serializable]
	public class LoopedSFX
	{
		public AudioClip Clip;
		public float RoomVolume = 1f;
		public float GameVolume = 1f;

		public float GetVolume(LoopedSfxMode mode)
		{
			return mode == LoopedSfxMode.Room ? RoomVolume : GameVolume;
		}
	}
}
