/*
 * JSON model of one shop queue entry as the server sends it; the confirmation and consumption
 * flags arrive as integers and only 1 counts as true.
 */
using System;

using Newtonsoft.Json;

namespace SellerApp.Code.Model {

	public class QueueEntry {

		#region public properties

		[JsonProperty ("ID")]
		public int Id { get; set; }
		[JsonProperty ("entry_timestamp")]
		public DateTime CreationDate { get; set; }
		/// <summary>
		/// ShopProxy.EvaluateQr treats values below 1 as a plain queue entry and 1 or more as click
		/// and collect, e.g. 0 gives Queue and 2 gives ClickAndCollect.
		/// </summary>
		[JsonProperty ("entry_type")]
		public int EntryType { get; set; }
		/// <summary>
		/// Nullable so that a null or missing dated_at leaves no date.
		/// </summary>
		[JsonProperty ("dated_at")]
		public DateTime? AppointedDate { get; set; }
		[JsonProperty ("name")]
		public string Name { get; set; }
		[JsonProperty ("phone")]
		public string Phone { get; set; }
		[JsonProperty ("email")]
		public string Email { get; set; }
		[JsonProperty ("associate_id")]
		public string AssociateId { get; set; }
		[JsonProperty ("associate_status")]
		public string AssociateStatus { get; set; }
		[JsonProperty ("is_confirmed")]
		public int Confirmed { get; set; }
		public bool IsConfirmed => Confirmed == 1;
		[JsonProperty ("is_consumed")]
		public int Consumed { get; set; }
		public bool IsConsumed => Consumed == 1;
		[JsonProperty ("time_frame")]
		public string TimeFrame { get; set; }
		[JsonProperty ("people")]
		public int People { get; set; }

		#endregion public properties
	}
}
