/*
 * Shows a placeholder page at start-up, initializes SellerAppContext asynchronously, then picks
 * the main page or the sign-in page on the UI thread depending on the login state. On resume it
 * re-initializes the context, unless start-up has not yet finished. After that, it either sends a
 * logged-out user back to sign-in or refreshes subscriptions.
 */
using SellerApp.Code.Classes;
using SellerApp.Code.ViewModel;
using SellerApp.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace SellerApp
{
    public partial class App : Xamarin.Forms.Application
    {

        /// <summary>
        /// Stays true until the first start-up page has been chosen, so OnResume ignores resumes
        /// that arrive while the initial Init is still pending.
        /// </summary>
        private volatile bool isFirstTime = true;
        private object initializedMutex = new object();
        public App()
        {
            InitializeComponent();

        }

        protected override void OnStart()
        {
            // A placeholder is needed because Init completes asynchronously and MainPage must be
            // set before start-up returns.
            MainPage = new BlankPage();
            lock (initializedMutex)
            {
                SellerAppContext
                    .Init(true)
                    .ContinueWith(t =>
                    {
                        // The continuation can run off the UI thread, so the page swap is
                        // marshaled to the main thread.
                        Device.BeginInvokeOnMainThread(SellerAppInitializedActions);

                    });
            }
        }



        protected override void OnSleep()
        {
            // Handle when your app sleeps


        }

        protected override void OnResume()
        {
            lock (initializedMutex)
            {
                if (isFirstTime) return;
                SellerAppContext
                    .Init(false)
                    .ContinueWith(SellerAppReinitializedActions);
            }
        }

        void SellerAppInitializedActions()
        {
            if (SellerAppContext.Current.IsUserLoggedIn)
            {
                MainPage = new NavigationPage(new MainPage
                {
                    BindingContext = new MainPageViewModel()
                });
            }
            else
            {
                MainPage = new SigninPage
                {
                    BindingContext = new SigninViewModel()
                };
            }
            isFirstTime = false;
        }

        /// <summary>
        /// Runs as the continuation of Init(false). Only the sign-in switch is marshaled to the
        /// main thread. The switch is skipped when the sign-in page is already showing, so it is
        /// not replaced.
        /// </summary>
        void SellerAppReinitializedActions(Task t)
        {
            if (
                //skips sign in page
                !SellerAppContext.Current.IsUserLoggedIn
                && !(MainPage is SigninPage)
                )
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage = new SigninPage
                    {
                        BindingContext = new SigninViewModel()
                    };
                });
            }
            else
            {
                //other changes that need to be reinitialized.
                //EG: checking if user is still subscribed to its subscription
                SellerAppContext.Current.RefreshSubscriptions();

            }
        }
    }
}
