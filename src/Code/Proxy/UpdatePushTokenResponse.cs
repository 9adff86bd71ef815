/*
 * Result code of a push-token update, with an optional message that defaults to null.
 */
namespace SellerApp.Code.Proxy {

	public class UpdatePushTokenResponse {
		public UpdatePushTokenResponseCodes Code { get; private set; }
		public string Message { get; private set; }

		public UpdatePushTokenResponse (UpdatePushTokenResponseCodes code, string message = null) {
			Code = code;
			Message = message;
		}
	}
}
