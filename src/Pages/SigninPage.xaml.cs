/*
 * Code-behind for a sign-in screen driven by the SigninViewModel set as its BindingContext. When
 * that context is assigned, the page subscribes to the model's continue, error and
 * password-recovery events. Pressing the button fades in a wait overlay, runs the model's sign-in
 * command and hides the overlay again. A successful sign-in swaps the application's main page,
 * while an error shows an alert and hides the overlay.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SellerApp.Code.Classes;
using SellerApp.Code.Proxy;
using SellerApp.Code.ViewModel;

namespace SellerApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SigninPage : ContentPage
    {
        /// <summary>
        /// Null whenever BindingContext is not a SigninViewModel, so the handlers below rely on the
        /// model having been bound first.
        /// </summary>
        protected SigninViewModel SigninViewModel => BindingContext as SigninViewModel;

        public SigninPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is SigninViewModel signinViewModel)
            {
                signinViewModel.ContinueSigningIn += signinViewModelContinueSignin;
                signinViewModel.SigninError += signinViewModelSigninError;
                signinViewModel.PasswordRecoveryRequested += signinViewModelPasswordRecoveryRequested;

                // Queued on the main thread, so the refresh runs after this context change has
                // finished.
                Device.BeginInvokeOnMainThread(() =>
                {
                    signinViewModel.RefreshBindings();
                });
            }
        }

        private void emailEntryCompleted(object sender, EventArgs e)
        {
            passwordEntry.Focus();
        }

        private void passwordEntryCompleted(object sender, EventArgs e)
        {
            signinButton.Focus();
        }

        private void signinButtonclicked(object sender, EventArgs e)
        {
            activityIndicador.IsRunning = true;
            waitGrid.IsVisible = true;
            // The command runs only after the 250 ms fade-in completes, and ContinueWith may
            // resume off the UI thread, so the work is marshalled back before touching controls.
            waitGrid.FadeTo(1, 250)
                .ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        SigninViewModel.SigninCommand.Execute(null);

                        waitGrid.FadeTo(0, 250);
                        waitGrid.IsVisible = activityIndicador.IsRunning = false;
                    });
                });
        }

        private async void signinViewModelPasswordRecoveryRequested(object sender, EventArgs e)
        {
            try
            {
                // Uses the email currently held by the model, and any exception from the request
                // or the alert is caught and ignored.
                var response = await new SellerProxy().RecoverPassword(SigninViewModel.Email);
                await DisplayAlert(SellerAppContext.GetTranslation("warning", "Atención"), response.Message, SellerAppContext.GetTranslation("get_back", "Volver"));
            }
            catch (Exception)
            {
            }
        }

        private async void signinViewModelSigninError(object sender, SellerAppEventArgs e)
        {
            await DisplayAlert(SellerAppContext.GetTranslation("warning", "Atención"), e.Message, SellerAppContext.GetTranslation("get_back", "Volver"));

            waitGrid.FadeTo(0, 250);
            waitGrid.IsVisible = activityIndicador.IsRunning = false;
        }

        private void signinViewModelContinueSignin(object sender, EventArgs e)
        {
            // Replacing MainPage makes a new navigation stack rooted at MainPage in place of this
            // page.
            Application.Current.MainPage = new NavigationPage(new MainPage()
            {
                BindingContext = new MainPageViewModel()
            });
        }
    }
}
