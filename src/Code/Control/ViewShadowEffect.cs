/*
 * Routing effect passing shadow radius, color and X and Y offsets to the platform drop-shadow
 * effect resolved by name.
 */
using Xamarin.Forms;

namespace SellerApp.Code.Control
{
    public class ViewShadowEffect : RoutingEffect
    {
        public ViewShadowEffect() : base("DalleraFx.DropShadowEffect")
        {
        }

        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }
    }
}
