// Stand-in for Xamarin.Essentials.DeviceInfo: the figures of the machine the phone stand-in runs on.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Platform => Environment.OSVersion.Platform.ToString();

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static string Manufacturer => Environment.MachineName;

        public static string Model => RuntimeInformation.OSArchitecture.ToString();
    }
}
