/*
 * Wraps shop-side server calls for capacity reads and changes, capacity and queue blocking, queue
 * listing, QR evaluation and entry deletion, turning each reply into a typed response. Every
 * public method except NotifyShopUsers passes a service id and an anonymous argument object to
 * GetServiceResponse with a delegate that reads the returned JSON: an empty object throws
 * ServiceProxyException, a result equal to OkResult yields the success code, and anything else
 * yields an Error code, mostly with the server message. Every call other than the two reads,
 * GetCurrentCapacity and GetQueue, starts NotifyShopUsers on the thread pool with the returned
 * notification_id after success, without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using SellerApp.Code.Model;

namespace SellerApp.Code.Proxy {

	public class ShopProxy : BaseServiceProxy {

		#region public constants

		/// <summary>
		/// Service ids sent to the server; each one is registered in RegisterServices.
		/// </summary>
		public static readonly string GetCurrentCapacityServiceId = "service_shop_getcurrentcapacity";
		public static readonly string ChangeCurrentCapacityServiceId = "service_shop_changecurrentcapacity";
		public static readonly string BlockCapacityServiceId = "service_shop_blockcapacity";
		public static readonly string UnblockCapacityServiceId = "service_shop_unblockcapacity";
		public static readonly string BlockQueueServiceId = "service_shop_blockqueue";
		public static readonly string UnblockQueueServiceId = "service_shop_unblockqueue";
		public static readonly string GetQueueServiceId = "service_shop_getqueue";
		public static readonly string EvaluateQrServiceId = "service_shop_evaluateqr";
		public static readonly string DeleteQueueEntryServiceId = "service_shop_deletequeueentry";
		public static readonly string NotifyShopUsersServiceId = "service_shop_notify_shop_users";

		#endregion public constants

		/// <summary>
		/// Sends the notification id as a string through GetPostDataForService to
		/// HostUnencodedServicesAddress; the reply content is ignored and the other delegate throws
		/// ServiceProxyException.
		/// </summary>
		public async Task NotifyShopUsers(long notificationId) {
			var postData = GetPostDataForService(NotifyShopUsersServiceId, notificationId.ToString());
			await GetServiceResponse(postData, content => true, () => { throw new ServiceProxyException("Something went wrong"); }, HostUnencodedServicesAddress);
		}

		/// <summary>
		/// Reads the capacity and block flag; any result other than OkResult gives Error with the
		/// server message.
		/// </summary>
		public Task<GetCurrentCapacityResponse> GetCurrentCapacity (int shopId) =>
			GetServiceResponse(GetCurrentCapacityServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						bool isBlocked = content.Value<bool>("is_capacity_blocked");
						int capacity = content.Value<int>("current_capacity");
						// A zero or negative capacity counts as blocked even when the flag is
						// false, e.g. capacity 0 with is_capacity_blocked false gives HasnotRoom.
						CurrentCapacityResultCodes code = isBlocked || capacity <= 0 ?
							CurrentCapacityResultCodes.HasnotRoom : CurrentCapacityResultCodes.HasRoom;
						return new GetCurrentCapacityResponse(code, isBlocked, capacity);
					} else {
						return new GetCurrentCapacityResponse(CurrentCapacityResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// The increment goes to the server as given, sign included; success carries only the
		/// Changed code, so the new capacity is not returned and has to be fetched with
		/// GetCurrentCapacity.
		/// </summary>
		public Task<ChangeOrBlockCurrentCapacityResponse> ChangeCurrentCapacity (int shopId, int increment) =>
			GetServiceResponse(ChangeCurrentCapacityServiceId, new { shop_id = shopId, increment = increment }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						// Fire-and-forget: the task is not awaited, so the response returns before
						// the notification is sent and any failure in NotifyShopUsers does not
						// reach this caller; notification_id is read inside the lambda on the
						// thread pool.
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Changed);
					} else {
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Same shape as ChangeCurrentCapacity with only the shop id, and the same response type
		/// and codes.
		/// </summary>
		public Task<ChangeOrBlockCurrentCapacityResponse> BlockCapacity (int shopId) =>
			GetServiceResponse(BlockCapacityServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Changed);
					} else {
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Mirror of BlockCapacity against the unblock service id.
		/// </summary>
		public Task<ChangeOrBlockCurrentCapacityResponse> UnblockCapacity (int shopId) =>
			GetServiceResponse(UnblockCapacityServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Changed);
					} else {
						return new ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// On success every element of entries is converted to a QueueEntry; a failed result gives
		/// Error with no message and no list.
		/// </summary>
		public Task<GetQueueResponse> GetQueue (int shopId) =>
			GetServiceResponse(GetQueueServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						return new GetQueueResponse(GetQueueResultCodes.Queue,
							composeEntryListFromResponse(content.Value<JArray>("entries")));
					} else {
						return new GetQueueResponse(GetQueueResultCodes.Error);
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Queue blocking has its own response type, BlockQueueResponse, but otherwise follows the
		/// capacity block calls.
		/// </summary>
		public Task<BlockQueueResponse> BlockQueue (int shopId) =>
			GetServiceResponse(BlockQueueServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new BlockQueueResponse(BlockQueueResponseResultCodes.Changed);
					} else {
						return new BlockQueueResponse(BlockQueueResponseResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Mirror of BlockQueue against the unblock service id.
		/// </summary>
		public Task<BlockQueueResponse> UnblockQueue (int shopId) =>
			GetServiceResponse(UnblockQueueServiceId, new { shop_id = shopId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new BlockQueueResponse(BlockQueueResponseResultCodes.Changed);
					} else {
						return new BlockQueueResponse(BlockQueueResponseResultCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Sends the scanned QR text and maps the returned entry to Queue or ClickAndCollect by its
		/// type.
		/// </summary>
		public Task<EvaluateQrResponse> EvaluateQr (int shopId, string qr) =>
			GetServiceResponse(EvaluateQrServiceId, new { shop_id = shopId, qr_string = qr }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						QueueEntry entry = createQueueEntryFromResponse(content["entry"]);
						// EntryType below 1 means a queue entry, e.g. 0 gives Queue while 1 or 2
						// give ClickAndCollect.
						if (entry.EntryType < 1) {
							return new EvaluateQrResponse(EvaluateQrResponseCodes.Queue, entry);
						} else {
							return new EvaluateQrResponse(EvaluateQrResponseCodes.ClickAndCollect, entry);
						}
					} else {
						// Unlike the other calls, the failure branch also starts a notification
						// with whatever notification_id the reply carries.
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new EvaluateQrResponse(EvaluateQrResponseCodes.Error,
							content.Value<string>("message"));
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Deletes one entry; a failed result gives Error without the server message.
		/// </summary>
		public Task<DeleteQueueEntryResponse> DeleteQueueEntry (int shopId, int entryId) =>
			GetServiceResponse(DeleteQueueEntryServiceId, new { shop_id = shopId, entry_id = entryId }, content => {
				if (content.HasValues) {
					if (content.Value<string>("result") == OkResult) {
						Task.Run(() => NotifyShopUsers(content.Value<long>("notification_id")));
						return new DeleteQueueEntryResponse(DeleteQueueEntryResponseCodes.Deleted);
					} else {
						return new DeleteQueueEntryResponse(DeleteQueueEntryResponseCodes.Error);
					}
				} else {
					throw new ServiceProxyException("Something went wrong");
				}
			}, () => { throw new ServiceProxyException("Something went wrong"); });

		/// <summary>
		/// Every service id declared above is registered here; only the notification service uses
		/// RegisterServiceData with a named parameter, while the nine others use
		/// RegisterEncodedServiceData.
		/// </summary>
		protected override void RegisterServices () {
			RegisterEncodedServiceData(GetCurrentCapacityServiceId);
			RegisterEncodedServiceData(ChangeCurrentCapacityServiceId);
			RegisterEncodedServiceData(BlockCapacityServiceId);
			RegisterEncodedServiceData(UnblockCapacityServiceId);
			RegisterEncodedServiceData(GetQueueServiceId);
			RegisterEncodedServiceData(BlockQueueServiceId);
			RegisterEncodedServiceData(UnblockQueueServiceId);
			RegisterEncodedServiceData(EvaluateQrServiceId);
			RegisterEncodedServiceData(DeleteQueueEntryServiceId);
			RegisterServiceData(NotifyShopUsersServiceId, "notification_id");
		}

		#region private methods

		/// <summary>
		/// A missing entries array passes null to Select, which throws ArgumentNullException.
		/// </summary>
		private static List<QueueEntry> composeEntryListFromResponse (JArray jArray) =>
			jArray.Select(jtoken => jtoken.ToObject<QueueEntry>()).ToList();

		/// <summary>
		/// Deserializes using the JsonProperty names declared on QueueEntry.
		/// </summary>
		private QueueEntry createQueueEntryFromResponse (JToken data) => data.ToObject<QueueEntry>();

		#endregion private methods
	}
}
