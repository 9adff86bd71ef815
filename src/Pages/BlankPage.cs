using Xamarin.Forms;

namespace SellerApp.Pages
{
    /// <summary>
    /// Empty page shown while the context loads at start-up.
    /// </summary>
    public class BlankPage : ContentPage
    {
    }
}
