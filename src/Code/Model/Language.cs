/*
 * SQLite-stored, JSON-read language record keyed by its code; its translation dictionary comes
 * only from JSON and is excluded from the table.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using SQLite;

namespace SellerApp.Code.Model {

	public class Language {

		#region public properties

		[JsonProperty ("name")]
		public string Name { get; set; }
		[PrimaryKey]
		[JsonProperty ("code")]
		public string Code { get; set; }
		[JsonProperty ("imgurl")]
		public string ImageUrl { get; set; }
		[Ignore]
		[JsonIgnore]
		public string FullImageUrl => $"{ImageUrl}";
		[JsonProperty ("default")]
		public bool IsDefault { get; set; }
		[Ignore]
		[JsonProperty ("translations")]
		public Dictionary<string, string> Translations { get; set; }

		#endregion public properties

		/// <summary>
		/// Returns null for an unknown key; Translations must be non-null here, as ContainsKey is
		/// called on it directly.
		/// </summary>
		public string GetTranslation (string key) {
			if (Translations.ContainsKey(key)) {
				return Translations[key];
			}
			return null;
		}
	}
}
