using SellerApp.Code.Classes;
using SellerApp.Code.Model;
using SellerApp.Code.Proxy;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;

namespace SellerApp.Code.ViewModel
{
    /// <summary>
    /// ViewModel for the Main View
    /// </summary>
    public class MainPageViewModel : ViewModelCore
    {
        private ICommand increaseCapacityCommand;
        private ICommand decreaseCapacityCommand;
        private ICommand blockCapacityCommand;
        /// <summary>
        /// Event handler for capacity increased handler
        /// </summary>
        public event EventHandler CapacityIncreased;

        /// <summary>
        /// Event handler for the capacity decrased event
        /// </summary>
        public event EventHandler CapacityDecreased;

        /// <summary>
        /// Event handler for the capacity blocked
        /// </summary>
        public event EventHandler CapacityBlocked;

        /// <summary>
        /// Event handler for the capacity unblocked event
        /// </summary>
        public event EventHandler CapacityUnblocked;

        /// <summary>
        /// Event handler for the capacity change failure
        /// </summary>
        public event EventHandler<SellerAppEventArgs> CapacityChangeFailed;

        /// <summary>
        /// Gets the block stop button text
        /// </summary>
        public string BlockButtonText
        {
            get
            {
                // The text names the action that a tap would perform, so a blocked shop shows the
                // unblock label.
                return SellerAppContext.Current.User.Shop.IsCapacityBlocked ?
                    SellerAppContext.GetTranslation("capacityView_unblockCapacityText", "DESBLOQUEAR AFORO") :
                    SellerAppContext.GetTranslation("capacityView_blockCapacityText", "BLOQUEAR AFORO");
            }
        }

        /// <summary>
        /// Gets the block stop button background color
        /// </summary>
        public Color BlockButtonBackgroundColor
        {
            get
            {
                // Green offers unblocking while the shop is blocked, and red offers blocking while
                // it is open.
                return SellerAppContext.Current.User.Shop.IsCapacityBlocked ?
                    (Color)Application.Current.Resources["passGreenColor"] :
                    (Color)Application.Current.Resources["redColor"];
            }
        }

        /// <summary>
        /// Gets the seller associated with the shop
        /// </summary>
        public string SellerName
        {
            get { return SellerAppContext.Current.User.Name; }
        }

        /// <summary>
        /// Gets the shop name
        /// </summary>
        public string ShopName
        {
            // Throws if the shop name is null, because ToUpperInvariant is called on it without a
            // check.
            get { return SellerAppContext.Current.User.Shop.Name.ToUpperInvariant(); }
        }

        /// <summary>
        /// Gets the shop time information
        /// </summary>
        public string ShopTimming
        {
            get
            {
                // Uses the device's local clock, so the day picked and the slot shown follow the
                // device time zone.
                var today = DateTime.Now.DayOfWeek;
                var shop = SellerAppContext.Current.User.Shop;

                if (today == DayOfWeek.Saturday)
                {
                    // Saturday and Sunday have their own two slots, and every other day uses the
                    // normal slots.
                    return composeTimming(DateTime.Now.Hour, DateTime.Now.Minute,
                                    shop.SaturdayFromTime1, shop.SaturdayToTime1,
                                        shop.SaturdayFromTime2, shop.SaturdayToTime2);
                }

                if (today == DayOfWeek.Sunday)
                {
                    return composeTimming(DateTime.Now.Hour, DateTime.Now.Minute,
                                    shop.SundayFromTime1, shop.SundayToTime1,
                                        shop.SundayFromTime2, shop.SundayToTime2);
                }

                return composeTimming(DateTime.Now.Hour, DateTime.Now.Minute,
                                    shop.NormalFromTime1, shop.NormalToTime1,
                                        shop.NormalFromTime2, shop.NormalToTime2);
            }
        }

        /// <summary>
        /// Gets the current shop capacity
        /// </summary>
        public int ShopCurrentCapacity
        {
            get { return SellerAppContext.Current.User.Shop.CurrentCapacity; }
        }

        /// <summary>
        /// Gets the overall shop capacity
        /// </summary>
        public int ShopCapacity
        {
            get { return SellerAppContext.Current.User.Shop.Capacity; }
        }

        /// <summary>
        /// Gets whether the capacity may be increased
        /// </summary>
        public bool CanIncreaseCapacity
        {
            // Blocking disables both buttons, and the count can only grow while it is below the
            // overall capacity.
            get { return ShopCurrentCapacity < ShopCapacity && !SellerAppContext.Current.User.Shop.IsCapacityBlocked; }
        }

        /// <summary>
        /// Gets whether the capacity may be decreased
        /// </summary>
        public bool CanDecreaseCapacity
        {
            // Stops at zero so the occupancy shown can never be decremented below empty.
            get { return ShopCurrentCapacity > 0 && !SellerAppContext.Current.User.Shop.IsCapacityBlocked; }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="MainPageViewModel"/>
        /// </summary>
        public MainPageViewModel()
        {
            // Loads the queue on construction, so QueueEntries is populated before any view binds
            // to it.
            executeRefreshQueueCommand();
        }
        #endregion Constructors

        #region Capacity

        /// <summary>
        /// Gets the command to be executed when the increase capacity button is pressed
        /// </summary>
        public ICommand IncreaseCapacityCommand
        {
            get { return increaseCapacityCommand ?? (increaseCapacityCommand = new Command(executeIncreaseCapacityCommand)); }
        }

        /// <summary>
        /// Gets the command to be executed when the decrease capacity button is pressed
        /// </summary>
        public ICommand DecreaseCapacityCommand
        {
            get { return decreaseCapacityCommand ?? (decreaseCapacityCommand = new Command(executeDecreaseCapacityCommand)); }
        }

        /// <summary>
        /// Gets the command to be executed when the block capacity command is pressed
        /// </summary>
        public ICommand BlockCapacityCommand
        {
            get { return blockCapacityCommand ?? (blockCapacityCommand = new Command(executeBlockCapacityCommand)); }
        }

        /// <summary>
        /// Gets the command to be executed when checking whether the device
        /// is still authorized as can pass in order to change the shop capacity
        /// </summary>
        public ICommand CheckCanPassStatus
        {
            get { return new Command(executeCheckCanPassStatus); }
        }

        #region Command implementation

        /// <summary>
        /// Executes the IncreaseCapacity command
        /// </summary>
        private void executeIncreaseCapacityCommand()
        {
            // The increment is 1 or -1. Success only raises an event, and the shop's local counter
            // is left unchanged here.
            doChangeCapacity(
                    1,
                    successAction: () =>
                    {
                        CapacityIncreased?.Invoke(this, new EventArgs());
                    },
                    failureAction: (message) =>
                     {
                         CapacityChangeFailed?.Invoke(this, new SellerAppEventArgs(message));
                     });
        }

        /// <summary>
        /// Executes the DecreaseCapacity command
        /// </summary>
        private void executeDecreaseCapacityCommand()
        {
            doChangeCapacity(
                    -1,
                    successAction: () =>
                    {
                        CapacityDecreased?.Invoke(this, new EventArgs());
                    },
                    failureAction: (message) =>
                    {
                        CapacityChangeFailed?.Invoke(this, new SellerAppEventArgs(message));
                    });
        }

        /// <summary>
        /// Executed the BlockCapacity command
        /// </summary>
        private void executeBlockCapacityCommand()
        {
            try
            {
                var shopProxy = new ShopProxy();

                var isCapacityBlocked = SellerAppContext.Current.User.Shop.IsCapacityBlocked;

                // Blocks the calling thread on the server call through .Result, and the state read
                // beforehand decides which call is made.
                var response = isCapacityBlocked
                                ? shopProxy.UnblockCapacity(SellerAppContext.Current.User.Shop.Id).Result
                                : shopProxy.BlockCapacity(SellerAppContext.Current.User.Shop.Id).Result;

                // The block and unblock calls both reply with ChangeCurrentCapacityResultCodes.
                if (response.Code == ChangeCurrentCapacityResultCodes.Changed)
                {
                    // Uses the state read before the call, so the event raised matches the action
                    // that was requested.
                    if (isCapacityBlocked)
                    {
                        CapacityUnblocked?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        CapacityBlocked?.Invoke(this, new EventArgs());
                    }
                }
                else
                {
                    // The exception is thrown only so that the catch below reports the translated
                    // message through CapacityChangeFailed.
                    throw new Exception(
                        SellerAppContext.GetTranslation(
                            "capacityView_blockError",
                            "No se ha podido bloquear/desbloquear el aforo de la tienda."));
                }
            }
            catch (Exception ex)
            {
                CapacityChangeFailed?.Invoke(
                    this,
                    new SellerAppEventArgs(ex.Message));
            }
        }

        /// <summary>
        /// Executes the CheckStatus command
        /// </summary>
        private async void executeCheckCanPassStatus()
        {
            ShopProxy shopProxy = new ShopProxy();
            try
            {
                // Polls the server's view of capacity and block state so the screen follows
                // changes made from other devices.
                GetCurrentCapacityResponse response = await shopProxy.GetCurrentCapacity(SellerAppContext.Current.User.Shop.Id);

                // A null response or a failed result leaves the local state and the bindings
                // untouched.
                if (response != null && response.Code != CurrentCapacityResultCodes.Error)
                {
                    SellerAppContext.Current.User.Shop.TryBlockCapacity(response.IsCapacityBlocked);

                    // The block state is refreshed before the capacity, because CanIncrease and
                    // CanDecrease read the block flag too.
                    RefreshBlockProperties();

                    SellerAppContext.Current.User.Shop.TrySetCapacity(response.CurrentCapacity);

                    RefreshCapacityProperties();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Command implementation

        /// <summary>
        /// Refreshes the capacity based properties
        /// </summary>
        public void RefreshCapacityProperties()
        {
            // Notifies the buttons as well as the count, since both Can properties depend on the
            // current capacity.
            OnPropertyChanged("ShopCurrentCapacity");
            OnPropertyChanged("CanDecreaseCapacity");
            OnPropertyChanged("CanIncreaseCapacity");
        }

        /// <summary>
        /// Refreshes the block based propertiens
        /// </summary>
        public void RefreshBlockProperties()
        {
            OnPropertyChanged("BlockButtonText");
            OnPropertyChanged("BlockButtonBackgroundColor");
        }

        /// <summary>
        /// Increases or decreases the current shop capacity
        /// </summary>
        private static void doChangeCapacity(int increment, Action successAction, Action<string> failureAction)
        {
            try
            {
                var shopProxy = new ShopProxy();

                // .Result makes this call synchronous on the caller's thread, and a thrown
                // exception ends up in the catch below.
                var response = shopProxy.ChangeCurrentCapacity(SellerAppContext.Current.User.Shop.Id, increment).Result;

                if (response.Code == ChangeCurrentCapacityResultCodes.Changed)
                {
                    if (successAction != null)
                        successAction();
                }
                else
                {
                    throw new Exception(
                        SellerAppContext.GetTranslation(
                            "capacityView_changeError",
                            "No se ha podido cambiar el aforo actual de la tienda."));
                }
            }
            catch (Exception ex)
            {
                // The failure callback receives either the translated error message or the message
                // of any exception from the proxy.
                if (failureAction != null)
                    failureAction(ex.Message);
            }
        }

        /// <summary>
        /// Composes the timming string
        /// </summary>
        private string composeTimming(int hour, int minute, string fromTime1, string toTime1, string fromTime2, string toTime2)
        {
            // Builds a zero-padded "HH:mm" string so that an ordinal string comparison orders
            // times correctly, for example "09:05" < "14:00".
            var current = string.Format("{0}:{1}", hour.ToString("00"), minute.ToString("00"));

            // The slot times must also be in zero-padded "HH:mm" form, or else "9:00" sorts after
            // "14:00".
            if (current.CompareTo(toTime1) <= 0)
            {
                return string.Format("{0} h  -  {1} h", fromTime1, toTime1);
            }

            // Once the first slot has ended, the second slot is shown until it ends as well.
            if (current.CompareTo(toTime2) <= 0)
            {
                return string.Format("{0} h  -  {1} h", fromTime2, toTime2);
            }

            // After both slots have ended, a dash is shown.
            return "-";
        }
        #endregion Capacity

        #region QR reading

        /// <summary>
        /// Whether a correct QR has been read
        /// </summary>
        private bool hasReadQr;
        /// <summary>
        /// Gets or sets whether a correct QR has been read
        /// </summary>
        public bool HasReadQr
        {
            get { return hasReadQr; }
            set
            {
                hasReadQr = value;
                OnPropertyChanged("HasReadQr");
            }
        }

        /// <summary>
        /// Queue entry that was read by the QR reader
        /// </summary>
        private QueueEntryViewModel qrCode;
        /// <summary>
        /// Gets or sets the QR code
        /// </summary>
        public QueueEntryViewModel QRCode
        {
            get { return qrCode; }
            set
            {
                qrCode = value;
                OnPropertyChanged("QRCode");
            }
        }

        /// <summary>
        /// Command to be executed when a QR is correctly read by the QR reader
        /// </summary>
        private ICommand evaluateQrCommand;
        /// <summary>
        /// Gets the command to be executed when a QR is correctly read by the QR reader
        /// </summary>
        public ICommand EvaluateQrCommand
        {
            get { return evaluateQrCommand ?? (evaluateQrCommand = new Command(executeEvaluateQrCommand)); }
        }

        /// <summary>
        /// Event handler for the QrCorrect event
        /// </summary>
        public event EventHandler<SellerAppQrEventArgs> QrCorrect;

        /// <summary>
        /// Event handler for the QrError event
        /// </summary>
        public event EventHandler<SellerAppEventArgs> QrError;

        /// <summary>
        /// Evaluates the QR content by requesting the server
        /// </summary>
        /// <param name="qr">Content of the QR</param>
        private void executeEvaluateQrCommand(object qr)
        {
            ShopProxy shopProxy = new ShopProxy();

            // Check status with server; a failed call is reported as an Error response with its message.
            EvaluateQrResponse response;
            try
            {
                response = shopProxy.EvaluateQr(SellerAppContext.Current.User.Shop.Id, qr.ToString()).Result;
            }
            catch (Exception ex)
            {
                response = new EvaluateQrResponse(EvaluateQrResponseCodes.Error, ex.Message);
            }

            // Any code other than Error counts as a successful read.
            if (response.Code != EvaluateQrResponseCodes.Error)
            {
                QRCode = new QueueEntryViewModel(response.Entry);
                // Raises the QR view's bindings on the new instance assigned just above.
                QRCode.RefreshBindings();
                HasReadQr = true;
                QrCorrect?.Invoke(this, new SellerAppQrEventArgs(response.Entry));
            }
            else
            {
                HasReadQr = false;
                QRCode = null;
                QrError?.Invoke(this, new SellerAppEventArgs(response.Message));
            }
        }
        #endregion QR reading

        #region Queue

        /// <summary>
        /// Queue state
        /// </summary>
        private bool isQueuePaused;
        /// <summary>
        /// Gets or sets the queue paused state
        /// </summary>
        public bool IsQueuePaused
        {
            get { return isQueuePaused; }
            set
            {
                isQueuePaused = value;
                OnPropertyChanged("PauseQueueButtonBackgroundColor");
                OnPropertyChanged("PauseQueueButtonText");
            }
        }

        /// <summary>
        /// Gets the block/unblock queue button text
        /// </summary>
        public string PauseQueueButtonText
        {
            get
            {
                return IsQueuePaused ?
                            SellerAppContext.GetTranslation("queueView_unblockCapacityText", "ACTIVAR COLA") :
                            SellerAppContext.GetTranslation("queueView_blockCapacityText", "PAUSAR COLA");
            }
        }

        /// <summary>
        /// Gets the block/unblock queue button background color
        /// </summary>
        public Color PauseQueueButtonBackgroundColor
        {
            get
            {
                return IsQueuePaused ?
                            (Color)Application.Current.Resources["passGreenColor"] :
                            (Color)Application.Current.Resources["redColor"];
            }
        }

        /// <summary>
        /// Gets the queue entries
        /// </summary>
        public ObservableListCollection<QueueEntryViewModel> QueueEntries { get; private set; }

        private List<QueueEntry> entries;

        /// <summary>
        /// Number of new entries in the queue
        /// </summary>
        private int newEntriesCount;

        /// <summary>
        /// Number of new entries
        /// </summary>
        public int NewEntriesCount
        {
            get { return newEntriesCount; }
            set
            {
                newEntriesCount = value;
                OnPropertyChanged("NewEntriesCount");
                OnPropertyChanged("HasNewEntries");
            }
        }

        /// <summary>
        /// Gets whether the queue has new entries
        /// </summary>
        public bool HasNewEntries
        {
            get { return NewEntriesCount != 0; }
        }

        private ICommand blockUnBlockQueueCommand;
        /// <summary>
        /// Gets the command to be executed when the block/unblock queue button is pressed
        /// </summary>
        public ICommand BlockUnBlockQueueCommand
        {
            get { return blockUnBlockQueueCommand ?? (blockUnBlockQueueCommand = new Command(executeBlockUnblockQueueCommand)); }
        }
        private ICommand refreshQueueCommand;
        /// <summary>
        /// Gets the command to be executed when refreshing the queue
        /// </summary>
        public ICommand RefreshQueueCommand
        {
            get { return refreshQueueCommand ?? (refreshQueueCommand = new Command(executeRefreshQueueCommand)); }
        }

        private ICommand deleteQueueEntryCommand;
        /// <summary>
        /// Gets the command to be executed when a queue entry is deleted
        /// </summary>
        public ICommand DeleteQueueEntryCommand
        {
            get { return deleteQueueEntryCommand ?? (deleteQueueEntryCommand = new Command(executeDeleteQueueEntryCommand)); }
        }

        /// <summary>
        /// Event handler for the queue refresh
        /// </summary>
        public event EventHandler QueueRefreshed;

        /// <summary>
        /// Event handler for queue change failure
        /// </summary>
        public event EventHandler<SellerAppEventArgs> QueueChangeFailed;

        /// <summary>
        /// Event handler for the queue entry deleted event
        /// </summary>
        public event EventHandler<SellerAppQueueEntryEventArgs> QueueEntryDeleted;

        #region Command implementation

        /// <summary>
        /// Executes the BlockUnblockQueueCommand command
        /// </summary>
        private void executeBlockUnblockQueueCommand()
        {
            try
            {
                var shopProxy = new ShopProxy();

                var response = IsQueuePaused
                                    ? shopProxy.UnblockQueue(SellerAppContext.Current.User.Shop.Id).Result
                                    : shopProxy.BlockQueue(SellerAppContext.Current.User.Shop.Id).Result;

                if (response.Code == BlockQueueResponseResultCodes.Changed)
                {
                    // The local flag is flipped only after the server confirms, so the button
                    // always reflects the last confirmed state.
                    IsQueuePaused = !IsQueuePaused;
                }
                else
                {
                    throw new Exception(
                        SellerAppContext.GetTranslation(
                            "capacityView_pauseError",
                            "No se ha podido pausar/reanudar la cola de la tienda."));
                }
            }
            catch (Exception ex)
            {
                QueueChangeFailed?.Invoke(
                    this,
                    new SellerAppEventArgs(ex.Message));
            }
        }

        /// <summary>
        /// Executes the RefreshQueue command
        /// </summary>
        private void executeRefreshQueueCommand()
        {
            // A failed fetch becomes an empty list, so a refresh never removes the entries already
            // shown.
            entries = getQueueEntries() ?? new List<QueueEntry>();
            updateQueueEntries();
        }

        /// <summary>
        /// Executes the DeleteQueueEntry commmand
        /// </summary>
        private void executeDeleteQueueEntryCommand(object queueEntry)
        {
            // A non-QueueEntryViewModel argument leaves entry null, and the NullReferenceException
            // that follows is reported like any other failure through QueueChangeFailed.
            var entry = queueEntry as QueueEntryViewModel;

            try
            {
                var shopProxy = new ShopProxy();

                var response = shopProxy.DeleteQueueEntry(SellerAppContext.Current.User.Shop.Id, entry.Entry.Id).Result;

                if (response.Code == DeleteQueueEntryResponseCodes.Deleted)
                {
                    // The row is removed locally only when the server reports Deleted, and any
                    // other code leaves the list unchanged.
                    QueueEntries.Remove(entry);
                    QueueEntryDeleted?.Invoke(this, new SellerAppQueueEntryEventArgs(entry.Entry));
                }
            }
            catch (Exception ex)
            {
                QueueChangeFailed?.Invoke(this, new SellerAppEventArgs(ex.Message));
            }
        }
        #endregion Command implementation

        /// <summary>
        /// Gets the entries in the queue
        /// </summary>
        private static List<QueueEntry> getQueueEntries()
        {
            try
            {
                var shopProxy = new ShopProxy();

                var response = shopProxy.GetQueue(SellerAppContext.Current.User.Shop.Id).Result;

                // Any other result code, or any exception, returns null, which the caller treats
                // as an empty queue.
                if (response != null && response.Code == GetQueueResultCodes.Queue)
                {
                    return response.Entries;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Updates the queue entries
        /// </summary>
        private void updateQueueEntries()
        {
            var today = DateTime.Now.Date;

            foreach (var entry in entries)
            {
                // Normalises AppointedDate in place: an appointment at hour 0 becomes 23:59 on its
                // day, and a missing date becomes 23:59 on the creation day.
                if (entry.EntryType == (int)Codes.EntryTypeCodes.WithAppointment)
                {
                    // Midnight is read as "no time given". For example, an appointment at 00:00 on
                    // day D becomes 23:59 on day D, which keeps it visible all that day.
                    if (entry.AppointedDate.HasValue && entry.AppointedDate.Value.Hour == 0)
                    {
                        entry.AppointedDate = new DateTime(entry.AppointedDate.Value.Year,
                                                          entry.AppointedDate.Value.Month,
                                                          entry.AppointedDate.Value.Day, 23, 59, 0);
                    }
                    else
                    {
                        if (!entry.AppointedDate.HasValue)
                        {
                            entry.AppointedDate = new DateTime(entry.CreationDate.Year,
                                                                  entry.CreationDate.Month,
                                                                  entry.CreationDate.Day, 23, 59, 0);
                        }
                    }
                }
                else
                {
                    if (!entry.AppointedDate.HasValue)
                    {
                        entry.AppointedDate = new DateTime(entry.CreationDate.Year,
                                                              entry.CreationDate.Month,
                                                              entry.CreationDate.Day, 23, 59, 0);
                    }
                }
            }

            // Keeps only entries dated today that are still in the future. After the normalisation
            // above every entry has a date, so the second branch never matches.
            var sortedEntries = entries
                                .Where(entry => (entry.AppointedDate.HasValue
                                                && entry.AppointedDate.Value.Date.CompareTo(today) == 0
                                                && entry.AppointedDate.Value.CompareTo(DateTime.Now) > 0)
                                                || (!entry.AppointedDate.HasValue
                                                    && entry.EntryType != (int)Codes.EntryTypeCodes.WithAppointment
                                                    && entry.CreationDate.Date.Equals(today)))
                                .OrderBy(entry => entry.AppointedDate?.TimeOfDay ?? new TimeSpan(23, 59, 0));

            // The first load builds the collection and treats every entry as new. Later refreshes
            // only insert ids that are not already present.
            if (QueueEntries == null)
            {
                QueueEntries = new ObservableListCollection<QueueEntryViewModel>(sortedEntries.Select(createQueueEntryViewModel));
                NewEntriesCount = QueueEntries.Count;
            }
            else
            {
                foreach (var entry in sortedEntries)
                {
                    // Entries already shown stay where they are, even if they have expired or been
                    // removed on the server.
                    if (!QueueEntries.Any(qe => qe.Entry.Id == entry.Id))
                    {
                        if (entry.AppointedDate.HasValue)
                        {
                            // Inserts after the last item whose time is not later, so the new
                            // entry follows others that have the same time.
                            var nearestItem = QueueEntries
                                                .LastOrDefault(qe => qe.Entry.AppointedDate.HasValue
                                                                    && qe.Entry.AppointedDate.Value
                                                                                    .CompareTo(entry.AppointedDate.Value) <= 0);

                            var newItem = createQueueEntryViewModel(entry);

                            if (nearestItem == null)
                            {
                                // When no shown item has an earlier or equal time, the new entry
                                // goes to the front.
                                QueueEntries.Insert(0, newItem);
                            }
                            else
                            {
                                var index = QueueEntries.IndexOf(nearestItem);
                                QueueEntries.Insert(index + 1, newItem);
                            }
                        }
                        else
                        {
                            QueueEntries.Add(new QueueEntryViewModel(entry));
                        }

                        // The counter only ever grows here; resetting it is left to whoever reads
                        // NewEntriesCount.
                        NewEntriesCount++;
                    }
                }
            }

            // Raised on every refresh, even when nothing changed.
            QueueRefreshed?.Invoke(this, new EventArgs());
        }

        private QueueEntryViewModel createQueueEntryViewModel(QueueEntry entry)
        {
            return new QueueEntryViewModel(entry);
        }

        /// <summary>
        /// Marks a queue entry as confirmed
        /// </summary>
        /// <param name="entryId"></param>
        public void MarkEntryAsConfirmed(long entryId)
        {
            var entry = QueueEntries.FirstOrDefault(ent => ent.Entry.Id == entryId);

            if (entry != null)
            {
                entry.MarkAsConfirmed();
            }
        }

        /// <summary>
        /// Marks a queue entry as 'on shop'
        /// </summary>
        /// <param name="entryId"></param>
        public void MarkEntryAsHere(long entryId)
        {
            var entry = QueueEntries.FirstOrDefault(ent => ent.Entry.Id == entryId);

            if (entry != null)
            {
                entry.MarkAsHere();
            }
        }
        #endregion Queue
    }
}
