/*
 * Switches the page between three child views of containerGrid (capacity, QR and queue), each
 * picked by its own button. They share the currentView field, and the page's title label changes
 * with them. Each activate helper returns early if its view is already current. Otherwise it
 * raises its button to full opacity, dims the button of the previous view, fades the old view out,
 * and then on the main thread swaps currentView, brings the new view to the front, fades it in and
 * calls its Activate. A separate info button opens InfoPage modally.
 */
using System;

using SellerApp.Code.Classes;
using SellerApp.Code.Control;
using SellerApp.Code.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using View = Xamarin.Forms.View;

namespace SellerApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        // Private properties
        private View currentView { get; set; }


        // Constructors
        public MainPage()
        {
            InitializeComponent();
            // The effects are added after InitializeComponent because headerGrid only exists once
            // the XAML has loaded.
            initializeEffects();
        }


        // Private methods
        /// <summary>Initializes page effects for iOS platform</summary>
        private void initializeEffects()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                headerGrid.Effects.Add(new SafeAreaPaddingEffect { SaveBottomPadding = false });
            }
        }

        /// <summary>Invoked when the page starts being showed</summary>
        private void mainPageAppearing(object sender, EventArgs e)
        {
            // Appearing fires each time the page is shown again, such as when the modal InfoPage
            // closes, so this null check keeps the setup to the first time. The placeholder
            // ContentView is none of the three views, so the capacity helper's repeat guard
            // passes, no button is dimmed, and the fade-out has a non-null view to start from.
            if (currentView == null)
            {
                currentView = new ContentView();
                activateCapacityView();
            }
        }

        /// <summary>Invoked when the capacity button is clicked</summary>
        private void capacityButtonClicked(object sender, EventArgs e)
        {
            activateCapacityView();
        }

        /// <summary>Invoked when the QR button is clicked</summary>
        private void qrButtonClicked(object sender, EventArgs e)
        {
            activateQrView();
        }

        /// <summary>Invoked when the queue button is clicked</summary>
        private void queueButtonClicked(object sender, EventArgs e)
        {
            activateQueueView();
        }

        // Helper methods for view changes 
        private void activateCapacityView()
        {
            // Ensure not repeat
            if (currentView == capacityView)
                return;

            // Button visual arrangements
            capacityImage.FadeTo(1d, 100);
            // The selected button's image and label fade to full opacity over 100 ms, and the
            // previous view's pair fades to 0.35.
            capacityLabel.FadeTo(1d, 100);

            if (currentView == qrView)
            {
                qrImage.FadeTo(0.35d, 100);
                qrLabel.FadeTo(0.35d, 100);
                // Leaving the QR view calls its Deactivate, which the queue view does not get
                // here.
                qrView.Deactivate();
            }
            else if (currentView == queueView)
            {
                queueImage.FadeTo(0.35d, 100);
                queueLabel.FadeTo(0.35d, 100);
            }

            // Hide current view
            currentView?.FadeTo(0d, 50).ContinueWith(t =>
            {
                // The FadeTo continuation is not tied to the UI thread, so the view swap is posted
                // back to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Show capacity view
                    currentView = capacityView;
                    // RaiseChild moves the view to the top of the grid's stacking order, so it
                    // covers the other views, which stay in the grid.
                    containerGrid.RaiseChild(currentView);
                    currentView.FadeTo(1d, 50).ContinueWith(q => 
                    {
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            // Activate runs only after the 50 ms fade-in has finished.
                            capacityView.Activate();
                        });
                    });
                });
            });

            // Set title
            titleLabel.Text = SellerAppContext.GetTranslation("mainPage_capacityViewTitle", "Aforo");
        }

        /// <summary>
        /// Follows the same steps as activateCapacityView, with the QR view as the target.
        /// </summary>
        private void activateQrView()
        {
            // Ensure not repeat
            if (currentView == qrView)
                return;

            // Button visual arrangements
            qrImage.FadeTo(1d, 100);
            qrLabel.FadeTo(1d, 200);

            if (currentView == capacityView)
            {
                capacityImage.FadeTo(0.35d, 100);
                capacityLabel.FadeTo(0.35d, 100);
            }
            else if (currentView == queueView)
            {
                queueImage.FadeTo(0.35d, 100);
                queueLabel.FadeTo(0.35d, 100);
            }

            // Hide current view
            currentView?.FadeTo(0d, 50).ContinueWith(t =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Show QR view
                    currentView = qrView;
                    containerGrid.RaiseChild(currentView);
                    // The fade continuation runs off the UI thread, so Activate is marshalled back
                    // to the main thread, as the capacity view's is.
                    currentView.FadeTo(1d, 50).ContinueWith(q => Device.BeginInvokeOnMainThread(qrView.Activate));
                });
            });

            // Set title
            titleLabel.Text = SellerAppContext.GetTranslation("mainPage_qrViewTitle", "QR");
        }

        private void activateQueueView()
        {
            // Ensure not repeat
            if (currentView == queueView)
                return;

            // Button visual arrangements
            queueImage.FadeTo(1d, 100);
            queueLabel.FadeTo(1d, 100);

            if (currentView == capacityView)
            {
                capacityImage.FadeTo(0.35d, 100);
                capacityLabel.FadeTo(0.35d, 100);
            }
            else if (currentView == qrView)
            {
                qrImage.FadeTo(0.35d, 100);
                qrLabel.FadeTo(0.35d, 100);
                qrView.Deactivate();
            }
            // This call runs whatever view was current before, so when leaving the QR view
            // Deactivate is called both in the branch above and here.
            qrView.Deactivate();

            // Hide current view
            currentView?.FadeTo(0d, 50).ContinueWith(t =>
            {
                // currentView changes only inside this callback, so until the 50 ms fade-out ends,
                // the repeat guard above still compares against the old view.
                Device.BeginInvokeOnMainThread(() => 
                {
                    // Show queue view
                    currentView = queueView;
                    containerGrid.RaiseChild(currentView);
                    currentView.FadeTo(1d, 50).ContinueWith(q => Device.BeginInvokeOnMainThread(queueView.Activate));
                });
            });

            // Set title
            titleLabel.Text = SellerAppContext.GetTranslation("mainPage_queueViewTitle", "Cola");
        }

        /// <summary>Invoked when the info button is clicked</summary>
        private void infoButtonClicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // The button is disabled and hidden so that a second tap cannot push another InfoPage
            // while the first push is under way.
            button.IsEnabled = button.IsVisible = false;

            Device.BeginInvokeOnMainThread(() =>
            {
                var nav = Navigation.PushModalAsync(new InfoPage { BindingContext = new InfoPageViewModel() });
                // The push task completes once the modal page is shown, so the button comes back
                // at that point rather than when InfoPage closes; the change is posted to the main
                // thread.
                nav.ContinueWith(t => Device.BeginInvokeOnMainThread(() => button.IsEnabled = button.IsVisible = true));
            });
        }
    }
}
