/*
 * JSON model of a shop, holding its capacity state, a QR link and opening hours as text, with two
 * from/to pairs each for weekdays, Saturdays and Sundays. The two mutators change only this local
 * copy and send nothing to the server.
 */
using Newtonsoft.Json;
using SQLite;

namespace SellerApp.Code.Model {
	/// <summary>
	/// Server flags arrive as integers; only 1 means true for IsTelneliaShop and IsCapacityBlocked.
	/// </summary>
	public class Shop {

		#region public properties

		[JsonProperty ("ID")]
		public int Id { get; set; }
		[JsonProperty ("name")]
		public string Name { get; set; }
		[JsonProperty ("minutes_to_confirm")]
		public int MinutesToConfirm { get; set; }
		[JsonProperty ("email")]
		public string Email { get; set; }
		[JsonProperty ("password")]
		public string Password { get; set; }
		[JsonProperty ("capacity_percent")]
		public int CapacityPercent { get; set; }
		[JsonProperty ("capacity")]
		public int Capacity { get; set; }
		[JsonProperty ("service_average_time")]
		public int ServiceAverageTime { get; set; }
		[JsonProperty ("is_telnelia_shop")]
		public int TelneliaShop { get; set; }
		[JsonProperty ("qr_url")]
		public string QrUrl { get; set; }
		[JsonProperty ("normal_from_time_1")]
		public string NormalFromTime1 { get; set; }
		[JsonProperty ("normal_from_time_2")]
		public string NormalFromTime2 { get; set; }
		[JsonProperty ("normal_to_time_1")]
		public string NormalToTime1 { get; set; }
		[JsonProperty ("normal_to_time_2")]
		public string NormalToTime2 { get; set; }
		[JsonProperty ("saturday_to_time_1")]
		public string SaturdayToTime1 { get; set; }
		[JsonProperty ("saturday_to_time_2")]
		public string SaturdayToTime2 { get; set; }
		[JsonProperty ("saturday_from_time_1")]
		public string SaturdayFromTime1 { get; set; }
		[JsonProperty ("saturday_from_time_2")]
		public string SaturdayFromTime2 { get; set; }
		[JsonProperty ("sunday_to_time_1")]
		public string SundayToTime1 { get; set; }
		[JsonProperty ("sunday_to_time_2")]
		public string SundayToTime2 { get; set; }
		[JsonProperty ("sunday_from_time_1")]
		public string SundayFromTime1 { get; set; }
		[JsonProperty ("sunday_from_time_2")]
		public string SundayFromTime2 { get; set; }
		/// <summary>
		/// JsonIgnore keeps this derived flag out of serialized output, unlike IsCapacityBlocked,
		/// which has no attribute and is written too.
		/// </summary>
		[JsonIgnore]
		public bool IsTelneliaShop => TelneliaShop == 1;
		[JsonProperty ("current_capacity")]
		public int CurrentCapacity { get; set; }
		[JsonProperty ("is_capacity_blocked")]
		public int CapacityBlocked { get; set; }
		public bool IsCapacityBlocked => CapacityBlocked == 1;

		#endregion public properties

		#region public methods

		/// <summary>
		/// Flips CapacityBlocked between 0 and 1 only when the requested state differs from the
		/// current one, e.g. 0 with true gives (0+1)%2 = 1, while 1 with true stays 1; a call with
		/// the current state changes nothing.
		/// </summary>
		public void TryBlockCapacity (bool isBlocked) {
			if (isBlocked != IsCapacityBlocked) {
				CapacityBlocked = (CapacityBlocked + 1) % 2;
			}
		}
		/// <summary>
		/// Stores the value as given, with no range check against Capacity.
		/// </summary>
		public void TrySetCapacity (int currentCapacity) {
			CurrentCapacity = currentCapacity;
		}

		#endregion public methods
	}
}
