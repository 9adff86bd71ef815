/*
 * Event data carrying a single text message, fixed at construction.
 */
using System;

namespace SellerApp.Code.Classes
{
    public class SellerAppEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public SellerAppEventArgs(string message)
        {
            this.Message = message;
        }
    }
}
