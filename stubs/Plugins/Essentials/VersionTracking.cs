// Stand-in for Xamarin.Essentials.VersionTracking: the first launch is the first one in this LocalApplicationData
// folder (a marker file is left there); the versions are those of the running app's assembly.
using System;
using System.IO;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static string trackedFolder;
        static bool isFirstLaunchEver;

        public static bool IsFirstLaunchEver
        {
            get
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (folder != trackedFolder)
                {
                    var marker = Path.Combine(folder, "VersionTracking");
                    isFirstLaunchEver = !File.Exists(marker);
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(marker, CurrentVersion);
                    trackedFolder = folder;
                }
                return isFirstLaunchEver;
            }
        }

        public static string CurrentVersion => appVersion.ToString(3);

        public static string CurrentBuild => appVersion.Revision.ToString();

        static Version appVersion => (Application.Current?.GetType() ?? typeof(VersionTracking)).Assembly.GetName().Version;
    }
}
