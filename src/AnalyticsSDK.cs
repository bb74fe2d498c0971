/*
 * Plain data holders for device OS build fields and for a package's name, install times and
 * version.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeviceInfo
{
	public string CODENAME;
	public string INCREMENTAL;
	public string RELEASE;
	public int SDK;
}

public class PackageInfo
{
	public string packageName;
	public long firstInstallTime;
	public long lastUpdateTime;
	public string versionName;
	public int versionCode;
}
