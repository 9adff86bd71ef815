/*
 * Draws a ring gauge of how much of a shop's capacity is in use, with the current count and the
 * capacity as text, and redraws it when the shop's capacity changes. A messaging-center message or
 * a view-model capacity event calls updateCapacityInfo. That method runs the view model's status
 * command on the main thread and then calls Activate. Activate builds the canvas on its first call
 * and afterwards re-attaches the paint handler and invalidates the surface. The paint handler
 * detaches itself, so a repaint only draws after Activate has re-armed it. On iOS the buttons
 * change the shop directly and call Activate themselves.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellerApp.Code.Classes;
using SellerApp.Code.Extension;
using SellerApp.Code.ViewModel;
using SkiaSharp.Views.Forms;
using SkiaSharp;

namespace SellerApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CapacityView : ContentView
	{
        /// <summary>
        /// True until the first Activate, which replaces the grid's content with the canvas; later
        /// calls reuse canvasView.
        /// </summary>
        private bool  isFirstActivation = true;
        /// <summary>
        /// Created by the first Activate and null before it, which the else branch there depends
        /// on.
        /// </summary>
        private SKCanvasView canvasView;

        #region Mainpage Others Projects
        /// <summary>
        /// StrokeWidth (default 25) sets the ring thickness in canvas pixels and also its inset
        /// from the edge; Value and Capacity (default 0) are the drawn figures and the arc's
        /// fraction.
        /// </summary>
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(int), typeof(CapacityView), 25);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(int), typeof(CapacityView), 0);
        public static readonly BindableProperty CapacityProperty = BindableProperty.Create(nameof(Capacity), typeof(int), typeof(CapacityView), 0);

        public int StrokeWidth
        {
            get
            {
                return (int)GetValue(StrokeWidthProperty);
            }
            set
            {
                SetValue(StrokeWidthProperty, value);
            }
        }

        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public int Capacity
        {
            get
            {
                return (int)GetValue(CapacityProperty);
            }
            set
            {
                SetValue(CapacityProperty, value);
            }
        }

        /// <summary>
        /// Yields null when the binding context is not a MainPageViewModel.
        /// </summary>
        private MainPageViewModel mainPageViewModel => BindingContext as MainPageViewModel;
        #endregion
        #region Constructors
        public CapacityView ()
		{
			InitializeComponent();

            // Messaging
            this.subscribeToContextMessages();
        }
        #endregion

        #region Mainpage Other Logic
        /// <summary>
        /// Registered with this view as subscriber and only for SellerAppContext senders; the
        /// payload is ignored and the message only triggers a refresh.
        /// </summary>
        private void subscribeToContextMessages()
        {
            /**
             * Re-dibujamos el control aforo al recibir el mensaje shop_capacity_changed
             */
            MessagingCenter.Subscribe<SellerAppContext, IDictionary<string, object>>(this, "shop_capacity_changed", (sap, data) =>
            {
                this.updateCapacityInfo();
            });
        }

        /// <summary>
        /// The four change events share one handler that triggers a refresh, and failures go to an
        /// alert.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MainPageViewModel viewModel)
            {
                viewModel.CapacityIncreased += mainPageViewModelCapacityChanged;
                viewModel.CapacityDecreased += mainPageViewModelCapacityChanged;
                viewModel.CapacityBlocked += mainPageViewModelCapacityChanged;
                viewModel.CapacityUnblocked += mainPageViewModelCapacityChanged;
                viewModel.CapacityChangeFailed += mainPageViewModelCapacityChangeFailed;
            }
        }
        #endregion
        #region event Listeners
        /// <summary>
        /// The first call builds the canvas inside counterGrid, then goes through
        /// updateCapacityInfo, which calls Activate again on the main thread and lands in the else
        /// branch. Later calls only re-attach the self-detaching paint handler and invalidate the
        /// surface.
        /// </summary>
        public void Activate()
        {
            if (isFirstActivation)
            {
                this.isFirstActivation = false;
                this.counterGrid.Children.Clear();
                canvasView = new SKCanvasView();
                canvasView.PaintSurface += this.canvasViewPaintSurface;
                this.counterGrid.Children.Add(canvasView);
                this.updateCapacityInfo();
            }
            else
            {
                canvasView.PaintSurface += this.canvasViewPaintSurface;
                canvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Example on a 400x300 canvas with StrokeWidth 25: center (200,150), padding 12 (integer
        /// division), radius 150, innerRadius 125, paddingPoints (63,13). So rect is
        /// (63,13)-(337,287), a 274-pixel square whose stroke reaches 149.5 pixels from the center
        /// and stays inside the canvas.
        /// </summary>
        private void canvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            (sender as SKCanvasView).PaintSurface -= this.canvasViewPaintSurface;
            var surface = e.Surface;
            var canvas = surface.Canvas;
            canvas.Clear();
            Point center = new Point(e.Info.Width/2, e.Info.Height/2);
            var padding = StrokeWidth/2;
            var radius = Math.Min(center.X, center.Y);
            var innerRadius = radius-StrokeWidth;
            var paddingPoints = new Tuple<double,double>((center.X - innerRadius - padding),(center.Y - innerRadius - padding));
            // Angle 180 is the left side; Skia measures angles clockwise on screen, so the blue
            // arc grows from the left over the top of the gray track.
            var startAngle = 180;
            var rect = new SKRect((float)paddingPoints.Item1, (float)paddingPoints.Item2, e.Info.Width-(float)paddingPoints.Item1, e.Info.Height-(float)paddingPoints.Item2);

            using (var path = new SKPath())
            {
                path.AddArc(rect, startAngle, 360);
                canvas.DrawPath(path, new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = ((Color)Application.Current.Resources["sphereGrayColor"]).ToSKColor(),
                    StrokeWidth = StrokeWidth,
                });

            }
            if (Value > 0)
            {
                // The float cast keeps the ratio from truncating: Value 30 with Capacity 120 gives
                // 0.25 * 360 = 90, an arc from the left point to the top.
                var sweepAngle = ((float)Value / Capacity) * 360;
                using (var path = new SKPath())
                {
                    path.AddArc(rect, startAngle, sweepAngle);
                    canvas.DrawPath(path,
                    new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = ((Color)Application.Current.Resources["capacityBlueColor"]).ToSKColor(),
                        StrokeWidth = StrokeWidth,
                    });

                }
            }

            // Reference height a third below the center (200 for a center Y of 150), used for the
            // slanted line and the bottom of the value box.
            var pathMeasureHeight = center.Y * 4 / 3;
            using (var path = new SKPath())
            {
                // A closed two-point polygon strokes as one slanted line rising to the right,
                // positioned from radius rather than center.X.
                path.AddPoly(new[] { new SKPoint((float)radius * 0.96f, (float)pathMeasureHeight), new SKPoint((float)(radius * 1.3 * 0.96f), (float)(pathMeasureHeight - radius * 0.3f)) }, true);
                canvas.DrawPath(path, new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = ((Color)Application.Current.Resources["sphereGrayColor"]).ToSKColor(),
                    StrokeWidth = 3,
                });
            }

            using (var path = new SKPath())
            {
                // The box's path starts at its top-left corner and runs along the top edge. Offset
                // textSize - textWidth makes the number end at left + textSize: with center.X 200,
                // left is 33.2 and textSize 166, so it ends near x 199 whatever its digit count.
                path.AddRect(new SKRect((float)(center.X * 0.166f), (float)(center.Y * 0.33f), (float)center.X, (float)(pathMeasureHeight - center.Y * 0.15f)));
                using (var paint = new SKPaint())
                {
                    float textSize = (float)(center.X * 0.83);
                    paint.TextSize = textSize*0.9f;
                    float textWidth = paint.MeasureText(Value.ToString());
                    // A vertical offset of textSize puts the baseline that far below the box's top
                    // edge.
                    canvas.DrawTextOnPath(Value.ToString(), path, textSize-textWidth, textSize, paint);
                }
            }
            using (var path = new SKPath())
            {
                // Capacity text sits lower right, starting at the box's left edge (offset 0); with
                // center.X 200 the font is 70 pixels.
                path.AddRect(new SKRect((float)(center.X * (1.166f)), (float)(center.Y * (1.166f)), (float)center.X*2, (float)center.Y * (1.66f)));
                using (var paint = new SKPaint())
                {
                    float textSize = (float)(center.X * 0.35);
                    paint.TextSize = textSize;
                    float textWidth = paint.MeasureText(Capacity.ToString());
                    canvas.DrawTextOnPath(Capacity.ToString(), path, 0, textSize, paint);
                }
            }
        }

		/// <summary>
		/// Only on iOS does this handler act: it asks the shop for CurrentCapacity - 1, refreshes
		/// the view model's capacity properties and redraws.
		/// </summary>
		void decreaseCapacityButtonClicked(object sender, EventArgs e)
		{
            if (Device.RuntimePlatform == Device.iOS)
			{
				SellerAppContext.Current.User.Shop.TrySetCapacity(SellerAppContext.Current.User.Shop.CurrentCapacity - 1);
			    this.mainPageViewModel.RefreshCapacityProperties();
                this.Activate();
			}
		}

		/// <summary>
		/// Same as the decrease handler, with CurrentCapacity + 1.
		/// </summary>
		void increaseCapacityButtonClicked(object sender, EventArgs e)
		{
            if (Device.RuntimePlatform == Device.iOS)
			{
				SellerAppContext.Current.User.Shop.TrySetCapacity(SellerAppContext.Current.User.Shop.CurrentCapacity + 1);
                this.mainPageViewModel.RefreshCapacityProperties();
                this.Activate();
			}
		}

        private void mainPageViewModelCapacityChanged(object sender, EventArgs e)
        {
            // The server holds the new figures, so they are fetched again before the redraw.
            this.updateCapacityInfo();
        }

        /// <summary>
        /// async void so it fits the event signature; the alert shows the failure message with an
        /// empty title.
        /// </summary>
        private async void mainPageViewModelCapacityChangeFailed(object sender, SellerAppEventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert("", e.Message, "OK");
        }

        /// <summary>
        /// The block command runs on every platform. On iOS the shop is also asked to flip its
        /// blocked flag, then capacity and block properties are refreshed before the redraw.
        /// </summary>
        private void blockButtonClicked(object sender, EventArgs e)
        {
            this.mainPageViewModel.BlockCapacityCommand.Execute(null);

            if (Device.RuntimePlatform == Device.iOS)
			{
				SellerAppContext.Current.User.Shop.TryBlockCapacity(!SellerAppContext.Current.User.Shop.IsCapacityBlocked);
                this.mainPageViewModel.RefreshCapacityProperties();
                this.mainPageViewModel.RefreshBlockProperties();
                this.Activate();
			}
        }
        /// <summary>
        /// Runs on the main thread whoever calls it, and CheckCanPassStatus runs before Activate
        /// arms the repaint.
        /// </summary>
        private void updateCapacityInfo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.mainPageViewModel.CheckCanPassStatus.Execute(null);
                this.Activate();
            });
        }
        #endregion
    }
}
