using System;
using System.Timers;
using SellerApp.Code.Classes;
using SellerApp.Code.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace SellerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrView : ContentView
    {
        ZXing.Net.Mobile.Forms.ZXingScannerView scannerView;
        private Timer scanTimer;

        /// <summary>
        /// This is null whenever the BindingContext is not a MainPageViewModel.
        /// </summary>
        private MainPageViewModel mainPageViewModel => BindingContext as MainPageViewModel;

        int maxCount = 3;
        public QrView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is MainPageViewModel vm)
            {
                // Handlers are added on every binding-context change that yields a
                // MainPageViewModel.
                vm.QrCorrect += mainPageViewModelQrCorrect;
                vm.QrError += mainPageViewModelQrError;
            }
        }

        async private void mainPageViewModelQrError(object sender, SellerAppEventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert("¡Ops!", e.Message, "Volver");
        }

        private void mainPageViewModelQrCorrect(object sender, SellerAppQrEventArgs e)
        {
            
        }

        /// <summary>
        /// Activa scanner de Qr. Deja a la espera mientras se realiza el proceso
        /// </summary>
        public void Activate()
        {
            // The spinner shows until enableScan hides it, about one second later.
            tryPrepareScan();
            waitActivityIndicator.IsVisible =  true;
            waitActivityIndicator.IsRunning = true;
        }

        /// <summary>
        /// Detiene escaneo y elimina vista de scanner para disminuir uso de memoria y espacio
        /// </summary>
        public void Deactivate()
        {
            deactivateTimers();

            try
            {
                if (scannerView != null)
                {
                    // Clearing both references lets the camera preview view be released from the
                    // layout.
                    scannerView = null;
                    scanScrollView.Content = null;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Confirma y libera timer de espera e intento de escaneo (Realiza tarea en main thread)
        /// </summary>
        private void deactivateTimers()
        {
            // Stop and Dispose are sent to the main thread, so they run after any tryPrepareScan
            // already queued there.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (scanTimer != null)
                    scanTimer.Stop();

                scanTimer?.Dispose();
                scanTimer = null;
            });
        }

        /// <summary>
        /// Inicia timer de 1 segundo para crear el scanner (Realiza tarea en main thread)
        /// </summary>
        private void tryPrepareScan()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread. AutoReset is on by
                // default, so the timer keeps firing every second until it is stopped. The handler
                // has to marshal any view work to the main thread.
                scanTimer = new Timer(1000);
                scanTimer.Elapsed += scanTimerElapsed;
                scanTimer.Start();
            });
        }

        /// <summary>
        /// Evento timer de espera que intenta activar el scanner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scanTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Unhook the handler before stopping the timer, so a tick already queued on the thread
            // pool cannot call enableScan a second time. The sender is the ticking timer, which the
            // main thread may already have taken out of scanTimer.
            ((Timer)sender).Elapsed -= scanTimerElapsed;

            deactivateTimers();
            enableScan();
        }

        /// <summary>
        /// Elimina anterior scanner y crea uno nuevo con 3 intentos en caso de error de acceso a cámara (Realiza tarea en main thread)
        /// </summary>
        private void enableScan()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    try
                    {
                        scanScrollView.Content = null;
                        scannerView = null;
                    }
                    catch
                    {

                    }
                    // The scanner is created with scanning and analysis off. Both are switched on
                    // only after it has been placed in the scroll view.
                    scannerView = new ZXing.Net.Mobile.Forms.ZXingScannerView()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        AutomationId = "scannerView",
                        IsScanning = false,
                        IsAnalyzing = false
                    };

                    // Height follows the scroll view's width, which keeps the preview square. For
                    // example, a width of 320 gives a height of 320, and the 150-high grid shows
                    // only the centred slice of it.
                    scannerView.SetBinding(HeightRequestProperty, new Binding("Width", BindingMode.OneWay, null, null, null, scanScrollView));
                    scannerView.OnScanResult += scannerOnScanResult;

                    scanScrollView.Content = scannerView;
                    // Centres the square preview inside the 150-high viewport.
                    scanScrollView.ScrollToAsync(scannerView, ScrollToPosition.Center, false);
                    scanScrollView.FadeTo(1, 100);
                    scannerView.IsScanning = true;
                    scannerView.IsAnalyzing = true;
                    waitActivityIndicator.IsVisible = false;
                    waitActivityIndicator.IsRunning = false;
                }
                catch (Exception)
                {
                    maxCount--;
                    if (maxCount == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se puede acceder a la cámara en este momento.", "Volver");
                        return;
                    }

                    tryPrepareScan();
                }
            });
        }

        /// <summary>
        /// Detiene escaneo y análisis del scanner (Realiza tarea en main thread)
        /// </summary>
        private void disableScan()
        {
            deactivateTimers();
            Device.BeginInvokeOnMainThread(() =>
            {
                scannerView.IsAnalyzing = false; 
                scannerView.IsScanning = false;
            });
        }

        /// <summary>
        /// Evalúa el QR obtenido en la apps (Realiza tarea en main thread).
        /// </summary>
        /// <param name="result"></param>
        private void scannerOnScanResult(Result result)
        {
            // Analysis stops first so the same code is not reported again while the view model
            // evaluates it.
            disableScan();

            Device.BeginInvokeOnMainThread(async () =>
            {
                scanScrollView.FadeTo(0, 100);
                waitActivityIndicator.IsRunning = waitActivityIndicator.IsVisible = true;
                try
                {
                    // The result is passed to the view model, which raises QrCorrect or QrError.
                    mainPageViewModel.EvaluateQrCommand.Execute(result);
                    scanScrollView.FadeTo(0, 100);
                }
                catch (SellerAppException ex)
                {
                    await Application.Current.MainPage.DisplayAlert("¡Ops!",ex.Message, "Volver");
                }
                catch (Exception)
                {

                }
                finally
                {
                    // The scanner is rebuilt after every result, whether or not evaluation
                    // succeeded, so the next customer can be scanned.
                    enableScan();
                }
            });
        }

        async private void phoneButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The sender's BindingContext is QRCode, set in XAML. If it is not a
                // QueueEntryViewModel, the cast yields null and the general catch shows the alert.
                PhoneDialer.Open((((View)sender).BindingContext as QueueEntryViewModel).ComposedPhone);
            }
            catch (FeatureNotSupportedException)
            {
                await Application.Current.MainPage.DisplayAlert("¡Ops!", "No es posible utilizar el teléfono en este dispositivo", "Volver");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("¡Ops!", "No se puede acceder al teléfono en este momento", "Volver");
            }
        }

        async private void whatsappButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // This uses the same ComposedPhone as the dialer. Any failure is reported with a
                // single generic alert.
                Xamarin.Forms.OpenWhatsApp.Chat.Open((((View)sender).BindingContext as QueueEntryViewModel).ComposedPhone);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("¡Ops!", "No se puede acceder a Whatsapp", "Volver");
            }
        }
    }
}
