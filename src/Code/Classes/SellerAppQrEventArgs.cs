/*
 * Event data holding one queue entry, fixed when the arguments are created.
 */
using SellerApp.Code.Model;
using System;

namespace SellerApp.Code.Classes
{
    public class SellerAppQrEventArgs : EventArgs
    {
        public QueueEntry Entry { get; private set; }

        public SellerAppQrEventArgs(QueueEntry entry)
        {
            this.Entry = entry;
        }
    }
}
