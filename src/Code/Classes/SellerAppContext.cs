/*
 * Holds app-wide session state in one static instance: a device identifier kept in secure storage,
 * the current language with its translations, and the signed-in seller. Init builds this state in
 * a fixed order. The device token comes first, because the service proxies are initialised with
 * it, then the stored or server-default language, then push handlers on a new launch only. Sign-in
 * with stored credentials waits until push reports a token or an error, or runs at once on resume.
 * Pushed messages carrying an action are rebroadcast through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.PushNotification;
using Plugin.PushNotification.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using SellerApp.Code.Model;
using SellerApp.Code.Proxy;
using Newtonsoft.Json;

namespace SellerApp.Code.Classes
{
    public class SellerAppContext
    {
        /// <summary>
        /// Set only by Init with isNewLaunch true, so Init(false) needs an earlier new launch.
        /// </summary>
        public static SellerAppContext Current { get; private set; }

        public User User { get; private set; }

        public bool IsUserLoggedIn => this.User != null;

        /// <summary>
        /// A GUID string kept across launches and sent to the proxies, to sign-in and to push-token
        /// registration.
        /// </summary>
        public string DeviceToken { get; private set; }

        public string NotificationToken { get; private set; }

        public Language Language { get; private set; }

        public string LanguageId => Language?.Code ?? "es";

        public string SystemInfo => $"{DeviceInfo.Platform} {DeviceInfo.VersionString}";

        public string ModelInfo => $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}";

        public static async Task Init(bool isNewLaunch = true)
        {
            var completionSource = new TaskCompletionSource<bool>();

            if (isNewLaunch)
            {
                Current = new SellerAppContext();
            }

            // Must run before InitializeServiceProxy, which receives the token.
            Current.initializeDeviceToken();

            BaseServiceProxy.InitializeServiceProxy(Current.DeviceToken, Current.SystemInfo);
            Current.initializeCache();
            // The push handlers are added once a launch; a resume finds push already set up.
            if (isNewLaunch)
                Current.initializePushNotifications(completionSource);
            else
                tryCompleteTask(completionSource);

            // Completes only when a token refresh, a push error or an already present token calls
            // tryCompleteTask. The sign-in that follows does not need the UI thread to resume on.
            await completionSource.Task.ConfigureAwait(false);
            Current.initializeUser();
        }

        /// <summary>
        /// Signs in again with the stored email and password. A missing stored user, an exception
        /// or any code other than UserLogged leaves User null, so IsUserLoggedIn is false.
        /// </summary>
        private void initializeUser()
        {
            var user = User.LoadUserData().Result;

            if (user != null)
            {
                var proxy = new SellerProxy();
                try
                {
                    var response = proxy.SigninSeller(user.Email, user.Password, this.DeviceToken).Result;
                    if (response.Code == SigninResultCodes.UserLogged)
                    {
                        SetUser(response.User);
                        return;
                    }
                }
                catch (Exception)
                { }
            }

            SetUser(null);
        }

        /// <summary>
        /// Registers the push token with the server under this device's token and runtime platform;
        /// the response and any error are discarded.
        /// </summary>
        public void SetNotificationToken(string token)
        {
            var proxy = new SellerProxy();
            try
            {
                var response = proxy.UpdatePushToken(this.DeviceToken, token, Device.RuntimePlatform).Result;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Blank keys, no language, or a null from Language.GetTranslation return defaultValue; for
        /// example GetTranslation("  ", "OK") returns "OK" without reading Current.
        /// </summary>
        public static string GetTranslation(string key, string defaultValue = null)
        {
            if (string.IsNullOrWhiteSpace(key))
                return defaultValue;
            else
                return Current.Language?.GetTranslation(key) ?? defaultValue;
        }

        /// <summary>
        /// Prefers the locally saved language and asks the server only when none is stored, picking
        /// the entry marked IsDefault. A failed request or no default leaves Language unset, and
        /// LanguageId then falls back to "es".
        /// </summary>
        private void initializeCache()
        {
            var language = DbProvider.LoadLanguage();
            if (language == null)
            {
                // First launch: the server's default language.
                try
                {
                    language = new GeneralProxy().GetLanguages().Result.Languages.Find(lang => lang.IsDefault);
                }
                catch
                { }
            }
            if (language != null)
            {
                SetLanguage(language);
            }
        }

        /// <summary>
        /// Null is ignored. Translations are refreshed from the server before saving, so the
        /// database gets the latest set; if that fetch fails, the object's existing Translations
        /// are saved instead.
        /// </summary>
        public void SetLanguage(Language language)
        {
            if (language != null)
            {
                this.Language = language;
                loadTranslations();
                DbProvider.SaveLanguage(this.Language);
            }
        }

        /// <summary>
        /// True only when the main page is a NavigationPage with a single page on its stack; any
        /// other main page gives false.
        /// </summary>
        public bool CheckQuitting()
        {
            var rootPage = Application.Current.MainPage as NavigationPage;
            if (rootPage != null)
            {
                return rootPage.Navigation.NavigationStack.Count == 1;
            }

            return false;
        }

        public void SetUser(User user)
        {
            this.User = user;
        }

        /// <summary>
        /// The first launch ever creates and stores a new GUID. Otherwise the stored token is read,
        /// and if storage yields nothing or throws, the forced call makes and saves a fresh GUID.
        /// The token is therefore never blank afterward, and the recursion goes one level deep.
        /// </summary>
        private void initializeDeviceToken(bool force = false)
        {
            if (force || (VersionTracking.IsFirstLaunchEver && string.IsNullOrWhiteSpace(this.DeviceToken)))
            {
                this.DeviceToken = Guid.NewGuid().ToString();
                saveDeviceToken();
                return;
            }

            this.DeviceToken = getDeviceToken();
            if (string.IsNullOrWhiteSpace(this.DeviceToken))
            {
                initializeDeviceToken(true);
            }
        }

        private void saveDeviceToken()
        {
            try
            {
                SecureStorage.SetAsync("msa_device_token", this.DeviceToken);
            }
            catch { }
        }

        /// <summary>
        /// A read failure counts as no stored token, which triggers regeneration in
        /// initializeDeviceToken.
        /// </summary>
        private string getDeviceToken()
        {
            try
            {
                return SecureStorage.GetAsync("msa_device_token").Result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requires Language to be set. A null response or an exception keeps the existing
        /// dictionary.
        /// </summary>
        private void loadTranslations()
        {
            var proxy = new GeneralProxy();
            try
            {
                var response = proxy.GetTranslations(this.LanguageId).Result;
                if (response != null)
                {
                    this.Language.Translations = response.Translations;
                }
            }
            catch
            { }
        }

        private void initializePushNotifications(TaskCompletionSource<bool> completionSource)
        {
            CrossPushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                // Non-iOS platforms register each refreshed token with the server.
                if (Device.RuntimePlatform != Device.iOS)
                    SetNotificationToken(p.Token);
                tryCompleteTask(completionSource);
            };

            // An error also releases Init, so sign-in still runs without push.
            CrossPushNotification.Current.OnNotificationError += (s, p) =>
            {
                tryCompleteTask(completionSource);
            };

            CrossPushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                // The action value becomes the MessagingCenter message name. Messages whose "who"
                // equals BaseServiceProxy.DeviceToken are not forwarded.
                if (p.Data.ContainsKey("action"))
                {
                    //App is foreground
                    if (!p.Data.ContainsKey("who") || p.Data["who"].ToString() != BaseServiceProxy.DeviceToken)
                        MessagingCenter.Send(this, p.Data["action"].ToString(), p.Data);
                }
            };

            CrossPushNotification.Current.OnNotificationOpened += (s, p) =>
            {
            };

            //Initialize for iOS that doesnt execute the OnTokenRefresh
            if (!string.IsNullOrWhiteSpace(CrossPushNotification.Current.Token))
            {
                tryCompleteTask(completionSource);
            }
        }

        /// <summary>
        /// TrySetResult ignores later calls, so refreshes after the first leave the task as it is.
        /// </summary>
        private static void tryCompleteTask(TaskCompletionSource<bool> completionSource)
        {
            if (completionSource.Task.Status != TaskStatus.RanToCompletion &&
                completionSource.Task.Status != TaskStatus.Faulted)
            {
                completionSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Raises both message names locally with an empty dictionary, so subscribers run without
        /// waiting for a push.
        /// </summary>
        public void RefreshSubscriptions()
        {
            MessagingCenter.Send<SellerAppContext, IDictionary<string, object>>(this, "shop_capacity_changed", new Dictionary<string, object>());
            MessagingCenter.Send<SellerAppContext, IDictionary<string, object>>(this, "shop_queue_changed", new Dictionary<string, object>());
        }
    }
}
