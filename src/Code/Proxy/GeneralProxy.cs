/*
 * Fetches the app's languages, translations and configuration values from the shop services and
 * maps each reply into its response class. RegisterServices, run from the base constructor,
 * records the three ids. Languages and translations send their signed request as a data field
 * beside service=<id>, while configuration values use the request_id form. A non-success status or
 * an empty reply raises ServiceProxyException.
 */
using SellerApp.Code.Model;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Handles the execution in proxy of the general stuffs of app.
    /// </summary>
    public class GeneralProxy : BaseServiceProxy
    {
        #region Services id

        public static readonly string GetLanguagesServiceId = "service_general_getlanguages";
        public static readonly string GetTranslationsServiceId = "service_general_getlanguagetranslations";
        public static readonly string GetConfigurationValuesServiceId = "service_general_getconfigurationvalues";


        #endregion

        #region Service Methods

        public Task<GetLanguagesResponse> GetLanguages()
        {
            // The encoded request is built here and passed as the data argument, giving
            // service=<id>&data=<encoded>.
            FormUrlEncodedContent postContent = GetPostDataForService(GetLanguagesServiceId, composeEncodedRequest(GetLanguagesServiceId, new { }));
            return GetServiceResponse(postContent, content => 
            {
                if (content.HasValues)
                {
                    return new GetLanguagesResponse(createLanguageListFromResponse(content.Value<JArray>("data")));
                }
                else
                    throw new ServiceProxyException("Something went wrong");
            }, () =>
            {
                throw new ServiceProxyException("Something went wrong");
            });
        }

        public Task<GetTranslationsResponse> GetTranslations(string langId)
        {
            FormUrlEncodedContent postContent = GetPostDataForService(GetTranslationsServiceId, composeEncodedRequest(GetTranslationsServiceId, new { lang_id = langId }));
            return GetServiceResponse(postContent, content =>
            {
                if (content.HasValues)
                {
                    return new GetTranslationsResponse(createTranslationsDictionary(content["data"]));
                }
                else
                    throw new ServiceProxyException("Something went wrong");
            }, () =>
            {
                throw new ServiceProxyException("Something went wrong");
            });
        }

        public Task<GetConfigurationValuesRespose> GetConfigurationValues()
        {
            return GetServiceResponse(GetConfigurationValuesServiceId, new { }, content =>
            {
                if (content.HasValues)
                {
                    // A reply whose result is not OkResult gives an Error code with a null value
                    // list instead of an exception.
                    if (content.Value<string>("result") == OkResult)
                        return new GetConfigurationValuesRespose(GetConfigurationValuesResultCodes.Values, composeValueListFromResponse(content.Value<JArray>("configuration_values")));
                    else
                        return new GetConfigurationValuesRespose(GetConfigurationValuesResultCodes.Error);
                }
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
            // Languages and translations use the plain form with a single data field; the
            // configuration id uses the signed request_id form.
            RegisterServiceData(GetLanguagesServiceId, "data");
            RegisterServiceData(GetTranslationsServiceId, "data");
            RegisterEncodedServiceData(GetConfigurationValuesServiceId);

        }

        #endregion

        #region Helpers


        private List<Language> createLanguageListFromResponse(JArray data)
        {
            return data.ToObject<List<Language>>();
        }
        /// <summary>
        /// Each property of the data object becomes one entry mapping its name to its string value;
        /// for example {"hello":"Hola"} yields ["hello"] = "Hola". Names in a JObject are unique,
        /// so ToDictionary sees no duplicates.
        /// </summary>
        private Dictionary<string, string> createTranslationsDictionary(JToken data)
        {
            JObject jObject = data as JObject;
            return jObject.Properties().Select(proper => new KeyValuePair<string, string>(proper.Name, jObject.Value<string>(proper.Name)))
                .ToDictionary(proper => proper.Key, proper => proper.Value);
        }

        
        /// <summary>
        /// Converts each array element to a ConfigurationValue, keeping the array's order.
        /// </summary>
        private static List<ConfigurationValue> composeValueListFromResponse(JArray jArray)
        {
            return jArray.Select(jtoken => jtoken.ToObject<ConfigurationValue>()).ToList();
        }

        #endregion

    }
}
