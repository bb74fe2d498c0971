using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Objects drawn at random in proportion to their weights. CalculateWeights must run before
	/// RandomValue, and again after the weights change.
	/// </summary>
	[System.Serializable]
	public class WeighedGameObjects
	{
		[System.Serializable]
		public struct Item
		{
			public GameObject Value;
			public float Weight;
		}

		public Item[] Items;

		private float[] _cumulativeWeights;

		public void CalculateWeights()
		{
			_cumulativeWeights = new float[Items.Length];
			float sum = 0f;
			for (int i = 0; i < Items.Length; i++)
			{
				sum += Items[i].Weight;
				_cumulativeWeights[i] = sum;
			}
		}

		/// <summary>
		/// Null when there are no items.
		/// </summary>
		public GameObject RandomValue()
		{
			if (Items.Length == 0)
			{
				return null;
			}
			float r = Random.Range(0f, _cumulativeWeights[Items.Length - 1]);
			for (int i = 0; i < Items.Length; i++)
			{
				if (r < _cumulativeWeights[i])
				{
					return Items[i].Value;
				}
			}
			return Items[Items.Length - 1].Value;
		}
	}
}
