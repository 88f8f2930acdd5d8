/*
 * Plain data holders for app package details and device OS build details, with public fields and
 * no behaviour.
 */
using UnityEngine;

public class PackageInfo
{
 public string packageName;
 public int versionCode;
 public long firstInstallTime;
 public long lastUpdateTime;
 public string versionName;
}

public class DeviceInfo
{
 public int SDK;
 public string RELEASE;
 public string INCREMENTAL;
 public string CODENAME;
}
