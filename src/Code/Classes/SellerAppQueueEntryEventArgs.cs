/*
 * Event data wrapping one queue entry, assigned in the constructor and read-only afterward.
 */
using System;
using SellerApp.Code.Model;

namespace SellerApp.Code.Classes
{
    public class SellerAppQueueEntryEventArgs : EventArgs
    {
        public QueueEntry Entry { get; private set; }

        public SellerAppQueueEntryEventArgs(QueueEntry entry)
        {
            this.Entry = entry;
        }
    }
}
