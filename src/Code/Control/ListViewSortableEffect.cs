/*
 * Routing effect that resolves to the platform effect registered as
 * DalleraFx.ListViewSortableEffect.
 */
using Xamarin.Forms;

namespace SellerApp.Code.Control {
	public class ListViewSortableEffect : RoutingEffect {
		public ListViewSortableEffect () : base ("DalleraFx.ListViewSortableEffect") {
		}
	}
}
