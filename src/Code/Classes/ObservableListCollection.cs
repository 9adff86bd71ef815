using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SellerApp.Code.Classes
{
    /// <summary>
    /// Observable list whose items can be reordered by a sortable list view.
    /// </summary>
    public class ObservableListCollection<T> : ObservableCollection<T>, IOrderable
    {
        public event EventHandler OrderChanged;

        public ObservableListCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Moves the item at oldIndex to newIndex and raises OrderChanged.
        /// </summary>
        public void ChangeOrdinal(int oldIndex, int newIndex)
        {
            Move(oldIndex, newIndex);
            OrderChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
