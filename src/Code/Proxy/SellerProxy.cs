/*
 * Handles seller sign-in, push token updates and password recovery against the shop services. All
 * three ids use the signed request_id form, so each call encodes its arguments with
 * composeEncodedRequest and maps the reply by its result property. Sign-in first turns the
 * password into a hashed and encoded pair before sending it. A non-success status or an empty
 * reply raises ServiceProxyException.
 */
using Newtonsoft.Json.Linq;
using SellerApp.Code.Classes;
using SellerApp.Code.Model;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SellerApp.Code.Proxy
{
    public class SellerProxy : BaseServiceProxy
    {

        #region Services id

        public static readonly string SigninServiceId = "service_seller_signin";
        public static readonly string UpdatePushTokenServiceId = "service_seller_updatepushtoken";
        public static readonly string RecoverPasswordServiceId = "service_seller_recoverpassword";


        #endregion

        #region Service Methods

        public Task<SigninResponse> SigninSeller(string email, string password, string deviceToken)
        {
            PasswordStruct encodedPassword = composeEncodedPassword(password);

            // The deviceToken argument goes into the request body, while the static DeviceToken
            // still goes into the headers and the signing token.
            return GetServiceResponse(SigninServiceId, new { email = email, password = encodedPassword.EncodedPassword, password_length = encodedPassword.EncodedLength, device_token = deviceToken }, content =>
            {
                if (content.HasValues)
                {
                    // There are three outcomes. OkResult yields UserLogged with the user object.
                    // singin_failed yields Error with a message from
                    // SellerAppContext.GetTranslation, given that key and the literal text. Any
                    // other value yields Error with the server's own message.
                    if (content.Value<string>("result") == OkResult)
                        return new SigninResponse(SigninResultCodes.UserLogged, createUserFromResponse(content["user"]));
                    else if (content.Value<string>("result") == "singin_failed")
                        return new SigninResponse(SigninResultCodes.Error, SellerAppContext.GetTranslation("exception_singin_failed", "Los datos introducidos no corresponden a ninguna tienda registrada."));
                    else
                        return new SigninResponse(SigninResultCodes.Error, content.Value<string>("message"));
                }
                else
                    throw new ServiceProxyException("Something went wrong");
            }, () =>
            {
                throw new ServiceProxyException("Something went wrong");
            });
        }

        public Task<UpdatePushTokenResponse> UpdatePushToken(string deviceToken, string notificationToken, string runtimePlatform)
        {
            return GetServiceResponse(UpdatePushTokenServiceId, new { device_token = deviceToken, push_token = notificationToken, os = runtimePlatform }, content =>
            {
                if (content.HasValues)
                {
                    if (content.Value<string>("result") == OkResult)
                        return new UpdatePushTokenResponse(UpdatePushTokenResponseCodes.Updated, null);
                    else
                        return new UpdatePushTokenResponse(UpdatePushTokenResponseCodes.Error, content.Value<string>("message"));
                }
                else
                    throw new ServiceProxyException("Something went wrong");
            }, () =>
            {
                throw new ServiceProxyException("Something went wrong");
            });
        }

        public Task<RecoverPasswordResponse> RecoverPassword(string email)
        {
            return GetServiceResponse(RecoverPasswordServiceId, new { email = email }, content =>
            {
                // Success is true only when result equals OkResult; the server's message is passed
                // through either way.
                if (content.HasValues)
                    return new RecoverPasswordResponse(content.Value<string>("result") == OkResult, content.Value<string>("message"));
                else
                    throw new ServiceProxyException("Something went wrong");
            }, () =>
            {
                throw new ServiceProxyException("Something went wrong");
            });
        }

        #endregion

        #region Override from Base

        protected override void RegisterServices()
        {
            RegisterEncodedServiceData(SigninServiceId);
            RegisterEncodedServiceData(UpdatePushTokenServiceId);
            RegisterEncodedServiceData(RecoverPasswordServiceId);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The sent password is the base64 of the uppercase hex MD5 of the password, followed by
        /// the base64 of the password itself. The hex digest has 32 characters, so its base64 form
        /// has 44. EncodedLength counts the base64 form, not the raw password: for "abc" the base64
        /// is YWJj, length 4, so EncodedLength is the base64 of "4".
        /// </summary>
        private static PasswordStruct composeEncodedPassword(string password)
        {
            string temporalPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            string encodedPassword = "";
            int passwordLength = temporalPassword.Length;

            using (MD5 _md5 = MD5.Create())
            {
                byte[] hash = _md5.ComputeHash(Encoding.UTF8.GetBytes(password));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                encodedPassword = string.Format("{0}{1}", Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString())), temporalPassword);
            }

            PasswordStruct encodedPassStruct = new PasswordStruct()
            {
                EncodedPassword = encodedPassword,
                EncodedLength = Convert.ToBase64String(Encoding.UTF8.GetBytes(passwordLength.ToString()))
            };

            return encodedPassStruct;
        }

        /// <summary>
        /// Maps the reply's user token directly onto User through JSON deserialization.
        /// </summary>
        private User createUserFromResponse(JToken data)
        {
            return data.ToObject<User>();
        }

        #endregion
        
    }
}
