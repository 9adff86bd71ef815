/*
 * Exception type for app errors, carrying only a message.
 */
using System;

namespace SellerApp.Code.Classes
{
    public class SellerAppException : Exception
    {
        public SellerAppException(string message) : base(message)
        { }
    }
}
