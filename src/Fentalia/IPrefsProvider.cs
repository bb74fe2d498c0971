namespace Fentalia
{
	/// <summary>
	/// Key-value store in the shape of PlayerPrefs.
	/// </summary>
	public interface IPrefsProvider
	{
		int GetInt(string key, int defaultValue);

		void SetInt(string key, int value);

		float GetFloat(string key, float defaultValue);

		void SetFloat(string key, float value);

		string GetString(string key, string defaultValue);

		void SetString(string key, string value);

		void Save();
	}
}
