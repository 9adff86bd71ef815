using System;

using SellerApp.Code.Classes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellerApp.Code.Extension {
	/// <summary>
	/// Used to extend labels text with the current translation key
	/// </summary>
	[ContentProperty ("Key")]
	public class TranslationExtension : IMarkupExtension {

		#region public properties

		/// <summary>
		/// Sets and gets the translation key to look up
		/// </summary>
		/// <value>The key.</value>
		public string Key { get; set; }
		/// <summary>
		/// Sets and gets the default text if no translations are found and gets assigned to label
		/// </summary>
		/// <value>The default.</value>
		public string Default { get; set; }
		/// <summary>
		/// Indicates if the text shold be printed uppercase
		/// </summary>
		/// <value><c>true</c> if uppercase; otherwise, <c>false</c>.</value>
		public bool Uppercase { get; set; }

		#endregion public properties

		#region public methods

		/// <summary>
		/// The key and Default are passed to the context lookup; upper-casing uses the invariant
		/// culture so the result does not depend on device locale, and would throw if the lookup
		/// returns null.
		/// </summary>
		public object ProvideValue (IServiceProvider serviceProvider) {
			var text = SellerAppContext.GetTranslation (Key, Default);
			if (Uppercase) {
				return text.ToUpperInvariant ();
			}
			return text;
		}

		#endregion public methods
	}
}
