/*
 * Shows an info page whose header gets safe-area padding on iOS. When its view model raises a
 * close request, the page asks the user to confirm signing out. On confirmation it deletes the
 * user's data and closes the app through a platform service. The back button pops the page from
 * the modal stack.
 */
using System;
using Xamarin.Essentials;
using SellerApp.Code.Classes;
using SellerApp.Code.Control;
using SellerApp.Code.Service;
using SellerApp.Code.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellerApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        public InfoPage()
        {
            InitializeComponent();
            initializeEffects();
        }

        private void initializeEffects()
        {
            // Only iOS adds the padding effect, with bottom padding turned off.
            if (Device.RuntimePlatform == Device.iOS)
            {
                headerGrid.Effects.Add(new SafeAreaPaddingEffect ()
                {
                    SaveBottomPadding = false
                });
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is InfoPageViewModel viewModel)
            {
                // Subscribes only when the new context is an InfoPageViewModel; any other context
                // leaves close requests unhandled.
                viewModel.CloseAppRequested += infoPageViewModelCloseAppRequested;
            }
        }

        private async void infoPageViewModelCloseAppRequested(object sender, EventArgs e)
        {
            bool confirm = await DisplayAlert(SellerAppContext.GetTranslation("profilePage_signout", "Cerrar sesión"),
                                              SellerAppContext.GetTranslation("profilePage_closetext", "¿Estás seguro/a de que quieres cerrar tu sesión?"),
                                              SellerAppContext.GetTranslation("yes", "Sí"),
                                              SellerAppContext.GetTranslation("no", "No"));
            if (confirm)
            {
                var closeApp = DependencyService.Get<ICloseApplicationService>();
                // With no registered close service nothing happens, so user data is kept and the
                // app stays open.
                if (closeApp != null)
                {
                    // Data is deleted just before closing, only once a close service exists.
                    SellerAppContext.Current.User.DeleteData();
                    closeApp.CloseApplication();
                }
            }
        }

        private void backButtonClicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
