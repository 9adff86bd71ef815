/*
 * Sends signed, form-encoded requests to the shop's web services and turns each reply into a typed
 * result through a callback supplied by the caller. Derived proxies register their service ids in
 * the constructor, and the first proxy created becomes the shared instance whose dictionary holds
 * the post-body builder for every registered id. A call encodes and signs the request object,
 * looks up the builder to produce the form body, and posts it with the device token and system
 * info as headers. On a success status the parsed JSON goes to the success callback; otherwise the
 * fallback callback runs. InitializeServiceProxy must run before any call so the headers and the
 * signing token carry real values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Knowns as a Service Locator and Proxy.
    /// This class load and store services post data in use and serve as interface for Call to external service.
    /// </summary>
    public abstract class BaseServiceProxy
    {
        #region Unique Instance in Service Locator

        /// <summary>
        /// Shared instance set by the first constructor run; every instance reads and writes
        /// service registrations through it rather than through its own dictionary.
        /// </summary>
        static BaseServiceProxy current { get; set; }

        #endregion

        #region Private Dependencies

        /// <summary>
        /// Maps a service id to a function that turns positional argument values into the form
        /// body. Created only on the shared instance; other instances leave their own copy null.
        /// </summary>
        private Dictionary<string, Func<string[], FormUrlEncodedContent>> ServicesPostData { get; set; }

        #endregion

        #region Tokens to authentication POsting

        /// <summary>
        /// Sent as the Service-Endpoint header and folded into each signing token; set only through
        /// InitializeServiceProxy.
        /// </summary>
        public static string DeviceToken { get; private set; }
        /// <summary>
        /// Sent as the Service-Offset header and appended to each signing token after DeviceToken.
        /// </summary>
        public static string SystemInfo { get; private set; }

        #endregion

        #region Services Addresses Management

        /// <summary>
        /// Value of the reply's result property that marks a successful call, compared in
        /// IsResultOk and in the derived proxies.
        /// </summary>
        protected const string OkResult = "Ok";

        /// <summary>
        /// Scheme and host of the services addresses.
        /// </summary>
        public static string ServicesHost { get; set; } = "https://shopservices.example";

        /// <summary>
        /// Default target of every POST and GET when no alternative address is passed. It is
        /// rebuilt on each read, so it follows any later change to ServicesHost.
        /// </summary>
        protected string HostDefaultServicesAddress
        {
            get
            {
                return ServicesHost + "/wp-content/plugins/shop-web-admin/templates/appservices.php";
            }
        }

        protected string HostUnencodedServicesAddress
        {
            get
            {
                return ServicesHost + "/wp-content/plugins/shop-web-admin/templates/services.php";
            }
        }



        #endregion

        #region Abstract Methods

        protected abstract void RegisterServices();

        #endregion

        #region Constructors

        /// <summary>
        /// Registration order matters here: the first instance becomes current and creates the
        /// dictionary before RegisterServices runs, so that call and every later one write into the
        /// same map. Because the register methods skip ids already present, constructing a second
        /// proxy of the same type adds nothing.
        /// </summary>
        protected BaseServiceProxy()
        {
            //Service Locator using
            if (current == null)
            {
                current = this;
                ServicesPostData = new Dictionary<string, Func<string[], FormUrlEncodedContent>>();
            }

            //All class in the group register the services to use in system
            this.RegisterServices();
        }

        #endregion

        #region Static values setter

        /// <summary>
        /// Initialize the service proxy client with tokens.
        /// </summary>
        /// <param name="deviceToken">Device token.</param>
        /// <param name="systemInfo">System info.</param>
        public static void InitializeServiceProxy(string deviceToken, string systemInfo)
        {
            // Both values are static, so they apply to every proxy instance and to every call made
            // afterward.
            BaseServiceProxy.DeviceToken = deviceToken;
            BaseServiceProxy.SystemInfo = systemInfo;
        }

        #endregion

        #region Perform calls

        /// <summary>
        /// Drops anything in front of the first '{' so a reply carrying leading text still parses
        /// as an object; for example "notice {..}" becomes "{..}". Text with no brace is returned
        /// unchanged.
        /// </summary>
        protected static string SanitizeJson(string str)
        {
            int sIndex = str.IndexOf('{');
            if (sIndex != -1)
                return str.Substring(sIndex);
            else
                return str;
        }

        #endregion

        #region String Manager

        /// <summary>
        /// Removes only line feeds and tab characters; spaces and other whitespace stay.
        /// </summary>
        protected static string DeleteIndents(string str)
        {
            return str.Replace("\n", "").Replace("\t", "");
        }

        #endregion

        #region Http Client

        /// <summary>
        /// Returns a new client for each request; callers wrap it in using so it is disposed when
        /// the call ends.
        /// </summary>
        protected HttpClient GetHttpClient()
        {
            return new HttpClient();
        }

        #endregion

        #region Methods to uses in get response methods

        /// <summary>
        /// Builds the form body for a registered id from the shared map. An id that was never
        /// registered makes the indexer throw KeyNotFoundException, so the proxy declaring that id
        /// must have been constructed first.
        /// </summary>
        protected FormUrlEncodedContent GetPostDataForService(string serviceId, params string[] parameters)
        {
            return current.ServicesPostData[serviceId]?.Invoke(parameters);
        }

        protected JObject GetResponseContent(HttpResponseMessage response)
        {
            // Reads the body synchronously, trims it with SanitizeJson and casts the result to
            // JObject. A body that parses to an array or a bare value fails the cast, and
            // manageServiceResponse wraps that failure in a generic exception.
            return (JObject)JsonConvert.DeserializeObject(SanitizeJson(response.Content.ReadAsStringAsync().Result));
        }

        /// <summary>
        /// Builder for plain services: the body always starts with service=&lt;id&gt;, followed by
        /// one pair per parameter name. For example, RegisterServiceData("x", "data") and then
        /// building with {"abc"} gives service=x&amp;data=abc. A repeated id keeps its first
        /// registration.
        /// </summary>
        protected void RegisterServiceData(string serviceId, params string[] paramNames)
        {
            if (!current.ServicesPostData.ContainsKey(serviceId))
            {
                List<KeyValuePair<string, string>> postDataStructure = new List<KeyValuePair<string, string>>(paramNames.Length + 1);
                postDataStructure.Add(new KeyValuePair<string, string>("service", serviceId));
                current.ServicesPostData.Add(serviceId, getResponsePostDataFunction(paramNames, postDataStructure));
            }
        }

        /// <summary>
        /// Builder for signed services: the body holds no service pair, only request_id carrying
        /// the output of composeEncodedRequest, so one argument gives request_id=&lt;base64&gt;.
        /// </summary>
        protected void RegisterEncodedServiceData(string serviceId)
        {
            if (!current.ServicesPostData.ContainsKey(serviceId))
            {
                List<KeyValuePair<string, string>> postDataStructure = new List<KeyValuePair<string, string>>();
                current.ServicesPostData.Add(serviceId, getResponsePostDataFunction(new string[] { "request_id" }, postDataStructure));
            }
        }

        /// <summary>
        /// Runs the whole request synchronously and returns an already completed task. The address
        /// falls back to HostDefaultServicesAddress, and the token headers are added to the content
        /// object passed in.
        /// </summary>
        private Task<T> getServiceResponse<T>(HttpContent postContent, Func<JObject, T> successMethod, Func<T> nonSuccessMethod = null, string alternativeUrl = null, bool isJson = true)
        {
            using (var httpClient = GetHttpClient())
            {
                alternativeUrl = alternativeUrl ?? HostDefaultServicesAddress;

                postContent.Headers.Add("Service-Endpoint", DeviceToken);
                postContent.Headers.Add("Service-Offset", SystemInfo);
                using (var response = httpClient.PostAsync(alternativeUrl, postContent).Result)
                {
                    return manageServiceResponse(successMethod, nonSuccessMethod, response, isJson);
                }
            }

        }

        /// <summary>
        /// GET variant: sends no body and no token headers, and always parses the reply as JSON.
        /// </summary>
        public Task<T> GetServiceResponseUsingGet<T>(Func<JObject, T> successMethod, Func<T> nonSuccessMethod = null, string alternativeUrl = null)
        {
            using (var httpClient = GetHttpClient())
            {
                alternativeUrl = alternativeUrl ?? HostDefaultServicesAddress;
                using (var response = httpClient.GetAsync(alternativeUrl).Result)
                {
                    return manageServiceResponse(successMethod, nonSuccessMethod, response, true);
                }
            }
        }

        /// <summary>
        /// On a success status the reply becomes a JObject and goes to successMethod. That JObject
        /// is either the parsed JSON or, when isJson is false, the raw bytes under the property
        /// byte_array. A ServiceProxyException from the callback passes through unchanged. Any
        /// other failure, including a parse error, is wrapped in a plain Exception with the
        /// original as its inner exception.
        /// </summary>
        private Task<T> manageServiceResponse<T>(Func<JObject, T> successMethod, Func<T> nonSuccessMethod, HttpResponseMessage response, bool isJson)
        {
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    JObject jObject;
                    if (isJson)
                        jObject = GetResponseContent(response);
                    else
                    {
                        byte[] resultArray = response.Content.ReadAsByteArrayAsync().Result;
                        jObject = new JObject(new JProperty("byte_array", resultArray));
                    }

                    return Task.FromResult(successMethod.Invoke(jObject));

                }
                catch (ServiceProxyException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new Exception("Algo salió mal...", ex);
                }
            }
            else
            {
                // Non-success status: the fallback's value is returned, or default(T) (null for
                // the response classes) when no fallback is given. A fallback that throws does so
                // outside the try above, so its exception reaches the caller unwrapped.
                if (nonSuccessMethod != null)
                    return Task.FromResult(nonSuccessMethod.Invoke());
                else
                    return Task.FromResult(default(T));
            }
        }

        /// <summary>
        /// Signed path: the request object is encoded and signed, then passed as the single
        /// argument to the id's registered builder. For ids registered with
        /// RegisterEncodedServiceData this yields request_id=&lt;encoded&gt;.
        /// </summary>
        protected Task<T> GetServiceResponse<T>(string serviceName, object request, Func<JObject, T> successMethod, Func<T> nonSuccessMethod = null, string alternativeUrl = null, bool isJson = true)
        {
            string encodedRequest = composeEncodedRequest(serviceName, request);
            FormUrlEncodedContent postContent = GetPostDataForService(serviceName, encodedRequest);
            return getServiceResponse(postContent, successMethod, nonSuccessMethod, alternativeUrl, isJson);
        }

        /// <summary>
        /// Posts prebuilt content, such as a body from GetPostDataForService, without encoding it
        /// again.
        /// </summary>
        protected Task<T> GetServiceResponse<T>(FormUrlEncodedContent postContent, Func<JObject, T> successMethod, Func<T> nonSuccessMethod = null, string alternativeUrl = null, bool isJson = true)
        {
            return getServiceResponse(postContent, successMethod, nonSuccessMethod, alternativeUrl, isJson);
        }

        /// <summary>
        /// Multipart content takes the same path; only the token headers are added to it.
        /// </summary>
        protected Task<T> GetServiceResponse<T>(MultipartFormDataContent postContent, Func<JObject, T> successMethod, Func<T> nonSuccessMethod = null, string alternativeUrl = null, bool isJson = true)
        {
            return getServiceResponse(postContent, successMethod, nonSuccessMethod, alternativeUrl, isJson);
        }

        /// <summary>
        /// fixedCount is the number of pairs present at registration: 1 for plain services, 0 for
        /// signed ones. Each call removes the pairs added by the previous call, then appends one
        /// pair per argument, pairing arguments with names by position. The same list object is
        /// reused for every body built for that id. Passing more arguments than names throws
        /// IndexOutOfRangeException.
        /// </summary>
        private Func<string[], FormUrlEncodedContent> getResponsePostDataFunction(string[] paramNames, List<KeyValuePair<string, string>> postDataStructure)
        {
            int fixedCount = postDataStructure.Count;
            return parameters =>
            {
                if (postDataStructure.Count > fixedCount)
                    postDataStructure.RemoveRange(fixedCount, paramNames.Length);

                for (int i = 0; i < parameters.Length; i++)
                    postDataStructure.Add(new KeyValuePair<string, string>(paramNames[i], parameters[i]));

                return new FormUrlEncodedContent(postDataStructure);
            };
        }

        #endregion

        #region Retry connections

        #region Metodo que realiza la llamada con Retry sin parámetros

        /// <summary>
        /// Metodo que realiza la llamada con Retry sin parámetros.
        /// </summary>
        /// <typeparam name="T">Type of the result of the service call.</typeparam>
        /// <param name="functionToPerform">The function with the call.</param>
        /// <param name="counter">Counter of part</param>
        /// <returns></returns>
        public static T PerformGetWithRetry<T>(Func<Task<T>> functionToPerform, int counter = 3) where T : new()
        {
            // Tries up to counter times and catches any exception. For example, with counter 3,
            // two failures followed by a success return the third result. When every attempt
            // fails, or counter starts at zero or below, a new T() is returned instead of an
            // exception.
            while (counter > 0)
            {
                try
                {
                    return functionToPerform().Result;
                }
                catch
                {
                    counter--;
                }
            }

            return new T();
        }

        #endregion

        #region Metodo que realiza la llamada con Retry With ID

        /// <summary>
        /// Metodo que realiza la llamada con Retry identificando por un ID.
        /// </summary>
        /// <typeparam name="T">Type of the result of the service call.</typeparam>
        /// <param name="functionToPerform">The function with the call.</param>
        /// <param name="id">The id of object to load.</param>
        /// <param name="counter">Counter of part</param>
        /// <returns></returns>
        public static T PerformGetWithRetry<T>(Func<int, Task<T>> functionToPerform, int id, int counter = 3) where T : new()
        {
            // Same retry rule as the overload above, passing id to each attempt.
            while (counter > 0)
            {
                try
                {
                    return functionToPerform.Invoke(id).Result;
                }
                catch
                {
                    counter--;
                }
            }

            return new T();
        }

        #endregion

        #region Metodo que realiza la llamada con Retry With ID

        /// <summary>
        /// Metodo que realiza la llamada con Retry identificando por un ID.
        /// </summary>
        /// <typeparam name="T">Type of the result of the service call.</typeparam>
        /// <param name="functionToPerform">The function with the call.</param>
        /// <param name="id">The id of object to load.</param>
        /// <param name="id2">The id of object to load.</param>
        /// <param name="counter">Counter of part</param>
        /// <returns></returns>
        public static T PerformGetWithRetry<T>(Func<int, int, Task<T>> functionToPerform, int id, int id2, int counter = 3) where T : new()
        {
            // Same retry rule, passing id and id2 to each attempt.
            while (counter > 0)
            {
                try
                {
                    return functionToPerform.Invoke(id, id2).Result;
                }
                catch
                {
                    counter--;
                }
            }

            return new T();
        }

        #endregion

        #endregion

        #region Generic handle result

        /// <summary>
        /// True only when the reply has properties and its result property equals OkResult; a
        /// non-empty reply is expected to carry a result property.
        /// </summary>
        protected static bool IsResultOk(JObject content)
        {
            return content.HasValues && content.Value<string>("result").ToString() == OkResult;
        }

        #endregion

        #region Format response

        /// <summary>
        /// Builds a JSON object with lat and lng and strips line feeds and tabs from it; a null
        /// coordinate is written as JSON null.
        /// </summary>
        protected static string composeCoordinatesObject(double? latitude, double? longitude)
        {
            return DeleteIndents(new JObject(new JProperty("lat", latitude),
                                new JProperty("lng", longitude))
                    .ToString());
        }

        #endregion

        #region Verification Methods

        /// <summary>
        /// Adds service_name and a signing token, signs every property in order, then removes the
        /// token, so the token is never sent but still shaped the signature. The final JSON, now
        /// carrying service_name and signature, is UTF-8 encoded and then base64-encoded.
        /// JObject.Add throws if data already has a property named service_name, signing_token or
        /// signature.
        /// </summary>
        protected string composeEncodedRequest(string serviceName, object data)
        {
            var jObject = JObject.FromObject(data);
            jObject.Add("service_name", serviceName);
            jObject.Add("signing_token", getSigningToken(serviceName));
            signMessage(jObject);
            jObject.Remove("signing_token");
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(jObject.ToString()));
        }

        private static void signMessage(JObject jObject)
        {
            // The signature is the uppercase hex MD5 of getSequentialObject's output, 32
            // characters, added as the last property.
            MD5 _md5 = MD5.Create();
            string sequentialObject = getSequentialObject(jObject);
            byte[] hash = _md5.ComputeHash(Encoding.UTF8.GetBytes(sequentialObject));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            jObject.Add("signature", sb.ToString());
        }

        /// <summary>
        /// Concatenates each property's name and value text in document order with no separators,
        /// so {a:1,b:"x"} yields a1bx; nested objects contribute their JSON text.
        /// </summary>
        private static string getSequentialObject(JObject jObject)
        {
            StringBuilder sbSequentialObject = new StringBuilder();
            foreach (JProperty property in jObject.Properties())
            {
                sbSequentialObject.Append(property.Name);
                sbSequentialObject.Append(jObject[property.Name].ToString());
            }
            return sbSequentialObject.ToString();
        }

        /// <summary>
        /// Base64 of the service name, DeviceToken and SystemInfo joined directly; a null token is
        /// formatted as empty text.
        /// </summary>
        private static string getSigningToken(string serviceName)
        {
            var token = string.Format("{0}{1}{2}", serviceName, DeviceToken, SystemInfo);
            token = Convert.ToBase64String(Encoding.UTF8.GetBytes(token));

            return token;

        }

        #endregion
    }
}
