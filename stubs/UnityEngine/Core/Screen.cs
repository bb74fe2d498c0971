// Stand-in for UnityEngine.Screen, Resolution and SleepTimeout (Unity engine): a window size the host or the game sets.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public override string ToString()
		{
			return width + " x " + height;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		const int DefaultWidth = 1920, DefaultHeight = 1080;
		static int s_Width = DefaultWidth, s_Height = DefaultHeight;
		static Resolution s_Display = new Resolution { width = DefaultWidth, height = DefaultHeight };

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static bool fullScreen { get; private set; }

		// The display's own resolution (what the host set), not the window's.
		public static Resolution currentResolution
		{
			get { return s_Display; }
		}

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// This stub logs each request and changes the size at once, while Unity logs nothing
			// and switches the resolution only after the current frame has finished.
			Debug.Log("[screen] " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
			fullScreen = fullscreen;
			Resize(width, height);
		}

		internal static void SetDisplay(int width, int height)
		{
			s_Display = new Resolution { width = width, height = height };
			Resize(width, height);
		}

		static void Resize(int width, int height)
		{
			if (width == s_Width && height == s_Height)
			{
				return;
			}
			s_Width = width;
			s_Height = height;
			EngineLoop.BroadcastDimensionsChange();
		}

		internal static void Reset()
		{
			s_Width = DefaultWidth;
			s_Height = DefaultHeight;
			s_Display = new Resolution { width = DefaultWidth, height = DefaultHeight };
			fullScreen = false;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
