/*
 * Sign-in result: the success constructor carries the User, the error one a message, leaving the
 * other member null.
 */
using SellerApp.Code.Model;

namespace SellerApp.Code.Proxy {

	public class SigninResponse {
		public SigninResultCodes Code { get; private set; }
		public User User { get; private set; }
		public string Message { get; private set; }

		public SigninResponse (SigninResultCodes code, User user) {
			Code = code;
			User = user;
		}

		public SigninResponse (SigninResultCodes code, string message) {
			Code = code;
			Message = message;
		}
	}
}
