using SellerApp.Code.Model;

using Xamarin.Forms;

namespace SellerApp.Code.ViewModel
{
    /// <summary>
    /// ViewModel for the QueueItem
    /// </summary>
    public class QueueEntryViewModel: ViewModelCore
    {
        /// <summary>
        /// ImageSource for the silver club member
        /// </summary>
        public static readonly ImageSource ClubSilverImageSource = ImageSource.FromResource("SellerApp.Assets.Img.club-silver.png");
        /// <summary>
        /// ImageSource for the gold club member
        /// </summary>
        public static readonly ImageSource ClubGoldImageSource = ImageSource.FromResource("SellerApp.Assets.Img.club-gold.png");
        /// <summary>
        /// ImageSource for the diamond club member
        /// </summary>
        public static readonly ImageSource ClubDiamondImageSource = ImageSource.FromResource("SellerApp.Assets.Img.club-diamond.png");
        /// <summary>
        /// ImageSource for the VIP club member
        /// </summary>
        public static readonly ImageSource ClubVipImageSource = ImageSource.FromResource("SellerApp.Assets.Img.club-vip.png");
        /// <summary>
        /// ImageSource for the personal club member
        /// </summary>
        public static readonly ImageSource ClubPersonalImageSource = ImageSource.FromResource("SellerApp.Assets.Img.club-personal.png");
        /// <summary>
        /// ImageSource for the consumed queue entry
        /// </summary>
        public static readonly ImageSource ConsumedImageSource = ImageSource.FromResource("SellerApp.Assets.Img.queue-item-on-shop.png");
        /// <summary>
        /// ImageSource for the confirmed queue entry
        /// </summary>
        public static readonly ImageSource ConfirmedImageSource = ImageSource.FromResource("SellerApp.Assets.Img.queue-item-confirmed.png");
        /// <summary>
        /// ImageSource for the unconfirmed queue entry
        /// </summary>
        public static readonly ImageSource UnconfirmedImageSource = ImageSource.FromResource("SellerApp.Assets.Img.queue-item-unconfirmed.png");

        /// <summary>
        /// Queue entry being shown
        /// </summary>
        public QueueEntry Entry { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="QueueEntryViewModel"/>
        /// </summary>
        /// <param name="entry"></param>
        public QueueEntryViewModel(QueueEntry entry)
        {
            Entry = entry;
        }

        /// <summary>
        /// Gets the image representing the current entry state
        /// </summary>
        public ImageSource EntryBurgerImage
        {
            get
            {
                return getImageSource(Entry);
            }
        }

        /// <summary>
        /// Gets the adjusted entry name
        /// </summary>
        public string AdjustedName
        {
            get
            {
                // Names longer than 22 characters are cut to 22 characters, trailing spaces are
                // trimmed, and "..." is appended.
                if (Entry.Name.Length > 22)
                {
                    return $"{Entry.Name.Substring(0, 22).TrimEnd()}...";
                }

                return Entry.Name;
            }
        }

        /// <summary>
        /// Gets the entry associate id
        /// </summary>
        public string AssociateId
        {
            get
            {
                // The server uses "-" to mean no associate, and that is shown as an empty string.
                if (Entry.AssociateId != "-")
                {
                    return Entry.AssociateId;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the entry associate name
        /// </summary>
        public string AssociateName
        {
            get
            {
                return Entry.Name;
            }
        }

        /// <summary>
        /// Entry user phone number
        /// </summary>
        private string composedPhone;

        /// <summary>
        /// Gets an adjusted queue entry summary
        /// </summary>
        public string EntrySummary
        {
            get
            {
                return getEntrySummary(Entry);
            }
        }

        /// <summary>
        /// Gets whether the entry refers to a club associate or not
        /// </summary>
        public bool IsClubAssociate
        {
            get
            {
                // Null, blank, or "-" with surrounding spaces all mean that the entry is not a
                // club member.
                return !string.IsNullOrWhiteSpace(Entry.AssociateId) && Entry.AssociateId.Trim() != "-";
            }
        }

        /// <summary>
        /// Gets the associate image
        /// </summary>
        public ImageSource AssociateImage
        {
            get { return getAssociateImage(Entry); }
        }

        /// <summary>
        /// Gets the actual phon number with the right indications
        /// </summary>
        public string ComposedPhone
        {
            get
            {
                // Numbers without a leading "+" get the +34 prefix. The result is cached on first
                // read, and a null Phone throws.
                return composedPhone ?? (composedPhone = Entry.Phone.Trim().StartsWith("+") ? Entry.Phone.Trim() : string.Format("+34 {0}", Entry.Phone.Trim()));
            }
        }

        /// <summary>
        /// Compact phone string
        /// </summary>
        private string compactPhone;
        /// <summary>
        /// Gets a compact representation of the composed phone number
        /// </summary>
        protected string CompactPhone
        {
            get
            {
                return compactPhone ?? (compactPhone = ComposedPhone.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Gets whether WhatsApp may be enabled to write a message to the queue entry owner
        /// </summary>
        public bool IsWhatsappEnabled
        {
            get
            {
                // Spanish numbers qualify only if they start with 6 or 7, and any other country
                // prefix is always allowed.
                return CompactPhone.StartsWith("+346")
                        || CompactPhone.StartsWith("+347")
                        || !CompactPhone.StartsWith("+34");
            }
        }

        /// <summary>
        /// Gets the image source for the entry state
        /// </summary>
        private static ImageSource getImageSource(QueueEntry entry)
        {
            // The consumed state takes priority over confirmed.
            if (entry.IsConsumed)
            {
                return ConsumedImageSource;
            }
            else if (entry.IsConfirmed)
            {
                return ConfirmedImageSource;
            }
            else
            {
                return UnconfirmedImageSource;
            }
        }

        /// <summary>
        /// Gets an adjusted queue entry summary
        /// </summary>
        private static string getEntrySummary(QueueEntry entry)
        {
            if (entry.EntryType == (int)Codes.EntryTypeCodes.Standard)
            {
                // No time frame, no appointment time
                if (entry.AppointedDate == null || entry.AppointedDate.Value.Hour == 23)
                {
                    return "Sin confirmar hora";
                }

                return string.Format("Hoy a las {0} h", entry.AppointedDate.Value.ToString("H:mm"));
            }
            else if (entry.EntryType == (int)Codes.EntryTypeCodes.WithAppointment)
            {
                // Appointment with time frame
                var text = !string.IsNullOrEmpty(entry.TimeFrame)
                                ? string.Format("CITA PREVIA {0}", entry.TimeFrame.ToUpperInvariant())
                                : (entry.AppointedDate != null && entry.AppointedDate.Value.Hour != 23
                                        ? string.Format("CITA PREVIA a las {0} h", entry.AppointedDate.Value.ToString("H:mm"))
                                        : "CITA PREVIA");

                // The party size is appended only when it differs from one, for example "CITA
                // PREVIA 10-11 (3)".
                if (entry.People != 1)
                {
                    text = string.Format("{0} ({1})", text, entry.People);
                }

                return text;
            }
            else if (entry.EntryType == (int)Codes.EntryTypeCodes.ClickAndCollect)
            {
                return "CLICK&COLLECT";
            }
            else if (entry.EntryType == (int)Codes.EntryTypeCodes.Devolution)
            {
                return "DEVOLUCIÓN";
            }

            return "Sin confirmar";
        }

        /// <summary>
        /// Gets the image source for the associate state
        /// </summary>
        private static ImageSource getAssociateImage(QueueEntry entry)
        {
            var status = entry.AssociateStatus?.Trim();

            switch (status)
            {
                case "SILVER":
                    return ClubSilverImageSource;
                case "GOLD":
                    return ClubGoldImageSource;
                case "DIAMOND":
                    return ClubDiamondImageSource;
                case "VIP":
                    return ClubVipImageSource;
                case "PERSONAL TELNELIA":
                    return ClubPersonalImageSource;
                default:
                    {
                        // Any non-empty status that is not recognised is shown with the silver
                        // image, while a missing status shows no image.
                        if (!string.IsNullOrEmpty(status))
                        {
                            return ClubSilverImageSource;
                        }
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Refreshes the ui bindings
        /// </summary>
        public void RefreshBindings()
        {
            OnPropertyChanged("AssociateId");
            OnPropertyChanged("AssociateName");
            OnPropertyChanged("EntrySummary");
        }

        /// <summary>
        /// Marks the entry as confirmed
        /// </summary>
        public void MarkAsConfirmed()
        {
            // The underlying entry is changed in place, so the new state is shared with every
            // holder of this QueueEntry.
            Entry.Confirmed = 1;
            OnPropertyChanged("EntryBurgerImage");
        }

        /// <summary>
        /// Marks an entry as 'here'
        /// </summary>
        public void MarkAsHere()
        {
            Entry.Consumed = 1;
            OnPropertyChanged("EntryBurgerImage");
        }
    }
}
