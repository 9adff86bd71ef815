/*
 * Contract for moving an item between two indexes, with an order-change event.
 */
using System;

namespace SellerApp.Code.Classes
{
    public interface IOrderable
    {
        event EventHandler OrderChanged;

        void ChangeOrdinal(int oldIndex, int newIndex);
    }
}
