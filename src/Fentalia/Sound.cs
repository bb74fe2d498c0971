using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// A sound played by id. General sounds pick a clip by RandomMode; Varied sounds take the clip
	/// of the current variant number (one clip per level, the last one beyond).
	/// </summary>
	[System.Serializable]
	public class Sound
	{
		public string Id;
		public AudioClip[] Clips;
		public float Volume = 1f;
		public SoundRandomMode RandomMode;
		public AudioVariantMode VariantMode;

		[System.NonSerialized]
		private int _lastClipIndex = -1;

		public AudioClip GetClip(int variantNumber)
		{
			int count = Clips.Length;
			if (count == 0)
			{
				return null;
			}
			if (VariantMode == AudioVariantMode.Varied)
			{
				return Clips[Mathf.Clamp(variantNumber, 0, count - 1)];
			}

			int index;
			switch (RandomMode)
			{
				case SoundRandomMode.NotSameTwice:
					// Draws among the others and skips over the last one.
					index = count == 1 ? 0 : Random.Range(0, count - 1);
					if (count > 1 && _lastClipIndex >= 0 && index >= _lastClipIndex)
					{
						index++;
					}
					break;
				case SoundRandomMode.FirstOften:
					// Half the time the first clip, otherwise any clip.
					index = Random.Range(0, 2) == 0 ? 0 : Random.Range(0, count);
					break;
				case SoundRandomMode.Descending:
					// Weights count, count - 1, ..., 1: earlier clips come more often.
					int r = Random.Range(0, count * (count + 1) / 2);
					index = 0;
					while (r >= count - index)
					{
						r -= count - index;
						index++;
					}
					break;
				default:
					index = Random.Range(0, count);
					break;
			}
			_lastClipIndex = index;
			return Clips[index];
		}
	}
}
