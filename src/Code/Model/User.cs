/*
 * User model, nested Shop included, that persists itself as a JSON string in platform secure
 * storage under one fixed key.
 */
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Essentials;

namespace SellerApp.Code.Model {

	public class User {

		#region public properties

		[JsonProperty ("ID")]
		public int Id { get; set; }
		[JsonProperty ("name")]
		public string Name { get; set; }
		[JsonProperty ("email")]
		public string Email { get; set; }
		[JsonProperty ("password")]
		public string Password { get; set; }
		[JsonProperty ("shop")]
		public Shop Shop { get; set; }

		#endregion public properties

		#region public methods

		/// <summary>
		/// Serializes the whole object and reports any storage failure as false instead of
		/// throwing.
		/// </summary>
		public async Task<bool> SaveUserData () {
			string data = JObject.FromObject(this).ToString();
			try {
				await SecureStorage.SetAsync("mas_user_data", data);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// A failed read or parse of the stored value yields null instead of an exception.
		/// </summary>
		public static async Task<User> LoadUserData () {
			try {
				string data = await SecureStorage.GetAsync("mas_user_data");
				return JObject.Parse(data).ToObject<User>();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Errors from removal are swallowed, so callers get no sign of failure.
		/// </summary>
		public void DeleteData () {
			try {
				SecureStorage.Remove("mas_user_data");
			} catch {
			}
		}

		#endregion public methods
	}
}
