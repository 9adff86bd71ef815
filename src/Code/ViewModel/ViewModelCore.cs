using System;
using System.ComponentModel;

namespace SellerApp.Code.ViewModel
{
    /// <summary>
    /// Core of di data bind.
    /// </summary>
    public class ViewModelCore : INotifyPropertyChanged
    {
        /// <summary>
        /// The raised name must match the bound property name exactly for bindings to refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ShouldActivateWaitMode;

        /// <summary>
        /// Notify if some property of view state has been changed.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notify that some operation in the view model need of wait mode activation.
        /// </summary>
        protected virtual void OnShouldActivateWaitMode()
        {
            // Has no effect when nothing is subscribed.
            ShouldActivateWaitMode?.Invoke(this, new EventArgs());
        }
    }
}
