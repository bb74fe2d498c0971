using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// The desktop (Steam) build has no sharing service: every service reports unsupported, so the
	/// sharing buttons stay hidden.
	/// </summary>
	public class DesktopSharingProvider : ISharingProvider
	{
		public bool IsSupported { get { return false; } }

		public bool HasFacebook { get { return false; } }

		public bool HasTwitter { get { return false; } }

		public bool HasInstagram { get { return false; } }

		public void ShareFacebook(string text, string url, string imagePath)
		{
			Debug.LogWarning("Sharing is not supported on this platform");
		}

		public void ShareTwitter(string text, string url, string imagePath)
		{
			Debug.LogWarning("Sharing is not supported on this platform");
		}

		public void ShareInstagram(string text, string url, string imagePath)
		{
			Debug.LogWarning("Sharing is not supported on this platform");
		}

		public void ShareCommon(string text, string url, string imagePath, Rect rc)
		{
			Debug.LogWarning("Sharing is not supported on this platform");
		}
	}

	public static class SharingProviderFactory
	{
		/// <summary>
		/// Always returns the desktop provider.
		/// </summary>
		public static ISharingProvider Create()
		{
			return new DesktopSharingProvider();
		}
	}
}
