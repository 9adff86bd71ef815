/*
 * Routing effect whose public members tell the platform effect resolved by name whether to keep
 * top and bottom safe-area padding, and the reduction factor for each. By default both paddings
 * are kept and both factors are 1.
 */
using Xamarin.Forms;

namespace SellerApp.Code.Control
{
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("DalleraFx.SafeAreaPaddingEffect")
        {
        }

        public bool SaveTopPadding = true;

        public bool SaveBottomPadding = true;

        public double TopPaddingReductionFactor = 1;

        /// <summary>
        /// BottomPaddingReductionFactor reads and writes this same field.
        /// </summary>
        public double bottomPaddingReductionFactor = 1;

        public double BottomPaddingReductionFactor
        {
            get => bottomPaddingReductionFactor;
            set => bottomPaddingReductionFactor = value;
        }
    }
}
