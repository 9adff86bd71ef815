using System;
using System.Windows.Input;

using SellerApp.Code.Model;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace SellerApp.Code.ViewModel
{
    /// <summary>
    /// ViewModel for the Info View
    /// </summary>
    public class InfoPageViewModel : ViewModelCore
    {
        /// <summary>
        /// Gets the app version
        /// </summary>
        public string AppVersion
        {
            get
            {
                // Android reports the version name while other platforms report the build number,
                // so the text shown differs by platform.
                if (Device.RuntimePlatform == Device.Android)
                {
                    return VersionTracking.CurrentVersion;
                }
                else
                {
                    return VersionTracking.CurrentBuild;
                }
            }
        }

        /// <summary>
        /// Gets the app info URL
        /// </summary>
        public string InfoUrl
        {
            // Null when the configuration has no APP_INFO_PAGE_URL entry, so bindings must
            // tolerate a missing link.
            get { return ConfigurationValue.GetConfigurationValue("APP_INFO_PAGE_URL")?.Value; }
        }

        /// <summary>
        /// Gets the command to be executed when the signout button is clicked
        /// </summary>
        public ICommand SignoutCommand
        {
            // A new Command is built on every read, so bound views get a fresh instance each time
            // the property is evaluated.
            get { return new Command(executeSignoutCommand); }
        }

        /// <summary>
        /// Event handler for the close app request signal
        /// </summary>
        public event EventHandler CloseAppRequested;

        #region Command implementation

        /// <summary>
        /// Executes the SignoutCommand command
        /// Raises the CloseAppRequested event handler
        /// </summary>
        private void executeSignoutCommand()
        {
            // Only raises the event; closing the app or clearing the session is left to the
            // subscriber.
            CloseAppRequested?.Invoke(this, new EventArgs());
        }

        #endregion Command implementation
    }
}
