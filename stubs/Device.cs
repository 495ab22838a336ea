// Stand-in for the device's native plug-in: answers this machine's values (empty where the
// machine has none) and records that the store's rating page was opened.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

public enum UidType
{
    IDFA,
    MacAddress,
    UDID,
    OPENUDID,
}

public enum DeviceInfoType
{
    systemversion,
}

public static class IosInfo
{
    public static string ratedAppId;

    public static string GetUid(UidType type)
    {
        switch (type)
        {
            case UidType.MacAddress:
                return NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString())
                    .FirstOrDefault(a => a.Trim('0') != "") ?? "";
            case UidType.UDID:
                return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
            default:
                return "";
        }
    }

    public static string GetDevicesInfo(DeviceInfoType type)
    {
        return Environment.OSVersion.VersionString;
    }

    public static void OpenRate(string appid)
    {
        ratedAppId = appid;
    }
}
