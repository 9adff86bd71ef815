/*
 * Lets XAML switch a ListView's sorting on and off with a bool attached property: setting it true
 * adds a ListViewSortableEffect to the list's Effects, and setting it false removes the effect
 * found there. On any other bindable object the value is stored but nothing else happens, and
 * since the default is false, an initial false changes nothing.
 */
using System.Linq;
using SellerApp.Code.Control;
using Xamarin.Forms;

namespace SellerApp.Code.Classes
{
    /// <summary>
    /// Attached property that makes a ListView sortable by adding a ListViewSortableEffect.
    /// </summary>
    public static class Sorting
    {
        public static readonly BindableProperty IsSortableProperty =
            BindableProperty.CreateAttached("IsSortable", typeof(bool), typeof(Sorting), false, propertyChanged: onIsSortableChanged);

        public static bool GetIsSortable(BindableObject view)
        {
            return (bool)view.GetValue(IsSortableProperty);
        }

        public static void SetIsSortable(BindableObject view, bool value)
        {
            view.SetValue(IsSortableProperty, value);
        }

        private static void onIsSortableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ListView listView)
            {
                // Looking for an existing effect first keeps a repeated true from adding a second
                // effect; a false removes only the first effect found.
                var effect = listView.Effects.OfType<ListViewSortableEffect>().FirstOrDefault();
                if ((bool)newValue && effect == null)
                {
                    listView.Effects.Add(new ListViewSortableEffect());
                }
                else if (!(bool)newValue && effect != null)
                {
                    listView.Effects.Remove(effect);
                }
            }
        }
    }
}
