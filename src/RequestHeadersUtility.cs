/*
 * Builds a User-Agent header string from the app version, the platform name and the operating
 * system text reported by Unity.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class RequestHeadersUtility
{
    public static string GenerateUserAgent(string applicationVersion)
    {
        string platformName = Stylish.Platform.Name;
        string operatingSystemLongFormat = SystemInfo.operatingSystem;
        string operatingSystemShortFormat = operatingSystemLongFormat.Split('/')[0];
        // The version is the trailing dotted number before the first '/'. For example, "iPhone OS
        // 12.1.2" gives "12.1.2". Text with no dot, such as "Windows 10", gives an empty string.
        string operatingSystemVersion = new Regex("(?<VER_KEY>\\d*\\.\\d*(\\.\\d*)?)\\s*$").Match(operatingSystemShortFormat).Groups["VER_KEY"].ToString();

        return string.Format("Stylish/{0} ({1} {2}) origin ({3})", applicationVersion, platformName, operatingSystemVersion, operatingSystemLongFormat);
    }
}
