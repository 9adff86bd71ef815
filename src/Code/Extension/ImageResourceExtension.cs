/*
 * XAML markup extension that loads an embedded image by resource name, given positionally as
 * Source, and yields null when Source is unset.
 */
using System;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellerApp.Code.Extension {

	[ContentProperty ("Source")]
	public class ImageResourceExtension : IMarkupExtension {
		public string Source { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider) {
			if (Source == null) {
				return null;
			}
			return ImageSource.FromResource(Source, Assembly.GetCallingAssembly());
		}
	}
}
