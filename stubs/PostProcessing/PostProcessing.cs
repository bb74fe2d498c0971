// Stand-in for Unity Post-processing Stack v1 (UnityEngine.PostProcessing): behaviour, profile and the bloom and vignette models, holding the values set.
using System;

namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}

	public class PostProcessingProfile : ScriptableObject
	{
		public BloomModel bloom = new BloomModel();
		public VignetteModel vignette = new VignetteModel();
	}

	[Serializable]
	public class BloomModel
	{
		[Serializable]
		public struct BloomSettings
		{
			public float intensity;
			public float threshold;
		}

		[Serializable]
		public struct Settings
		{
			public BloomSettings bloom;
		}

		public Settings settings;
	}

	[Serializable]
	public class VignetteModel
	{
		[Serializable]
		public struct Settings
		{
			public Color color;
			public float intensity;
			public float smoothness;
			public float roundness;
		}

		public Settings settings;
	}
}
