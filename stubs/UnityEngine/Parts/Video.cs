// Stand-in for UnityEngine.Video (Unity engine): VideoPlayer prepares on a later frame, plays by advancing its time in
// real time (unaffected by time scale) and raises loopPointReached at the clip's end; VideoClip is a length only.
namespace UnityEngine.Video
{
	public sealed class VideoClip : Object
	{
		public double length { get; private set; }

		// Host-side: a blank clip of the given length in seconds.
		public VideoClip(string name, double length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		private int _prepareFrame = -1;

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;

		[field: SerializeField] public VideoClip clip { get; set; }
		[field: SerializeField] public bool isLooping { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;

		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }

		public void Prepare()
		{
			if (!isPrepared && clip != null)
				_prepareFrame = Time.frameCount;
		}

		public void Play()
		{
			if (clip == null)
				return;
			isPrepared = true;
			_prepareFrame = -1;
			isPlaying = true;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
			isPrepared = false;
			time = 0.0;
		}

		private void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		private void Update()
		{
			if (_prepareFrame >= 0 && Time.frameCount > _prepareFrame)
			{
				_prepareFrame = -1;
				isPrepared = true;
				prepareCompleted?.Invoke(this);
			}
			if (!isPlaying || clip == null)
				return;
			time += Time.unscaledDeltaTime;
			if (time >= clip.length)
			{
				if (isLooping)
					time = clip.length > 0.0 ? time % clip.length : 0.0;
				else
					isPlaying = false;
				loopPointReached?.Invoke(this);
			}
		}
	}
}
