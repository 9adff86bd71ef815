/*
 * Shows the seller's queue and connects it to the MainPageViewModel taken from BindingContext.
 * Messages from SellerAppContext about queue changes, confirmed entries and arrivals go to the
 * view model's refresh command and Mark methods. Once a view model is bound, the view listens to
 * its events to stop the list spinner and show failure alerts. Row buttons open the dialer or
 * WhatsApp for an entry, and a long press offers deletion.
 */
using SellerApp.Code.Classes;
using SellerApp.Code.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace SellerApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QueueView : ContentView
	{
		/// <summary>
		/// Null whenever BindingContext is not a MainPageViewModel, so the message handlers below
		/// depend on that binding being set before a message arrives.
		/// </summary>
		private MainPageViewModel mainPageViewModel => BindingContext as MainPageViewModel;

		public QueueView()
		{
			InitializeComponent();

			subscribeToContextMessages();
		}

		private void subscribeToContextMessages()
		{
			MessagingCenter.Subscribe<SellerAppContext, IDictionary<string, object>>(this, "shop_queue_changed", (sap, data) =>
			{
				mainPageViewModel.RefreshQueueCommand.Execute(null);
			});

			MessagingCenter.Subscribe<SellerAppContext, IDictionary<string, object>>(this, "shop_entry_confirmed", (sap, data) =>
			{
				// The id arrives as an object under the "entry" key; text "42" marks entry 42,
				// while non-numeric text is ignored.
				if (Int32.TryParse(data["entry"].ToString(), out int entryId))
				{
					mainPageViewModel.MarkEntryAsConfirmed(entryId);
				}
			});

			MessagingCenter.Subscribe<SellerAppContext, IDictionary<string, object>>(this, "shop_entry_here", (sap, data) =>
			{
				if (Int32.TryParse(data["entry"].ToString(), out int entryId))
				{
					mainPageViewModel.MarkEntryAsHere(entryId);
				}
			});
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext is MainPageViewModel viewModel)
			{
				viewModel.QueueRefreshed += mainPageViewModelQueueRefreshed;
				viewModel.QueueChangeFailed += mainPageViewModelQueueChangeFailed;
				viewModel.QueueEntryDeleted += mainPageViewModelQueueEntryDeleted;
			}
		}

		private void mainPageViewModelQueueEntryDeleted(object sender, SellerAppQueueEntryEventArgs e)
		{
		}

		private async void mainPageViewModelQueueChangeFailed(object sender, SellerAppEventArgs e)
		{
			await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("¡Ops!", e.Message, "Volver");
		}

		private void mainPageViewModelQueueRefreshed(object sender, EventArgs e)
		{
			// Ends the pull-to-refresh indicator once the view model reports that the queue reload
			// has finished.
			listView.IsRefreshing = false;
		}

		public void Activate()
		{
			mainPageViewModel.NewEntriesCount = 0;
		}

		private void pauseQueueButtonClicked(object sender, EventArgs e) => mainPageViewModel.BlockUnBlockQueueCommand.Execute(null);

		private async void phoneButtonClicked(object sender, EventArgs e)
		{
			try
			{
				// Each row's button inherits the row's QueueEntryViewModel as BindingContext,
				// which supplies the number to dial.
				Xamarin.Essentials.PhoneDialer.Open(((sender as View).BindingContext as QueueEntryViewModel).ComposedPhone);
			}
			catch (Xamarin.Essentials.FeatureNotSupportedException)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("¡Ops!", "No es posible utilizar el teléfono en este dispositivo", "Volver");
			}
			catch (Exception)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("¡Ops!", "No se puede acceder al teléfono en este momento", "Volver");
			}

		}


		private async void whatsappButtonClicked(object sender, EventArgs e)
		{
			try
			{
				Xamarin.Forms.OpenWhatsApp.Chat.Open(((sender as View).BindingContext as QueueEntryViewModel).ComposedPhone, null);
			}
			catch (Exception)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("¡Ops!", "No se puede acceder a Whatsapp", "Volver");
			}
		}


		private void listViewItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			// Clearing the selection keeps a tapped row from staying highlighted.
			listView.SelectedItem = null;
		}


		private void queueItemClicked(object sender, EventArgs e)
		{
		}


		private async void queueItemMenuButtonLongPressed(object sender, EventArgs e)
		{
			if (((sender as Code.Control.LongPressBehavior)?.Button?.BindingContext) is QueueEntryViewModel queueEntryViewModel)
			{
				var answer = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(string.Format("{0}:\n{1}", queueEntryViewModel.AssociateName, queueEntryViewModel.EntrySummary), "Cancelar", "Eliminar cita");

				// Only the delete option acts; Cancel or dismissing the sheet returns a different
				// string.
				if (answer == "Eliminar cita")
				{
					mainPageViewModel.DeleteQueueEntryCommand.Execute(queueEntryViewModel);
				}
			}
		}
	}
}
