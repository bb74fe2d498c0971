/*
 * Keeps two integers, game progress and game number, in one lazily created instance that loads
 * them from PlayerPrefs on first access. Each setter that gets a new value writes its key, saves
 * to disk at once, then raises Changed.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Fentalia
{
	// This class manages data saved locally on the device via PlayerPrefs.
	public class LocalStorageProvider : IStorageProvider
	{
		public EventHandlerVoid		Changed;

		
		private static LocalStorageProvider insance;
		
		private int 				gameProgress;
		private int 				gameNumber;
		

		private LocalStorageProvider()
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so on a fresh install both values
			// start at 0.
			this.gameProgress		= PlayerPrefs.GetInt( "Fentalia.LocalStorageProvider.GameProgress" );
			this.gameNumber			= PlayerPrefs.GetInt( "Fentalia.LocalStorageProvider.GameNumber" );
		}


		public static LocalStorageProvider Instance
		{
			get
			{
				if (insance == null)
				{
					insance = new LocalStorageProvider();
				}
				return insance;
			}
		}


		public int GameProgress
		{
			get
			{
				return this.gameProgress;
			}
			set
			{
				// Assigning the current value returns early, with no write, save or Changed
				// notification.
				if (this.gameProgress != value)
				{
					this.gameProgress = value;
					PlayerPrefs.SetInt( "Fentalia.LocalStorageProvider.GameProgress", value );
					this.Synchronize();
					EventTools.Notify( this.Changed );
				}
			}
		}
		public int GameNumber
		{
			get
			{
				return this.gameNumber;
			}
			set
			{
				if (this.gameNumber != value)
				{
					this.gameNumber = value;
					PlayerPrefs.SetInt( "Fentalia.LocalStorageProvider.GameNumber", value );
					this.Synchronize();
					EventTools.Notify( this.Changed );
				}
			}
		}


		public void Synchronize()
		{
			PlayerPrefs.Save();
		}
	}
}
