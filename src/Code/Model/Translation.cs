/*
 * SQLite row form of one translation, with extensions converting between a key/value dictionary
 * and a list of rows.
 */
using System.Collections.Generic;
using System.Linq;

using SQLite;

namespace SellerApp.Code.Model {

	public class Translation {

		#region public properties

		[PrimaryKey]
		public string Key { get; set; }
		public string Value { get; set; }

		#endregion public properties
	}

	public static class TranslationExtensions {
		/// <summary>
		/// A null dictionary yields null rather than an empty list.
		/// </summary>
		public static List<Translation> ToTranslationList (this Dictionary<string, string> translations) =>
			translations?.Select(trans => new Translation { Key = trans.Key, Value = trans.Value }).ToList();

		/// <summary>
		/// Throws on a null list or on two rows with the same key, as ToDictionary rejects
		/// duplicate keys.
		/// </summary>
		public static Dictionary<string, string> ToStringDictionary (this List<Translation> translations) =>
			translations.ToDictionary(trans => trans.Key, trans => trans.Value);
	}
}
