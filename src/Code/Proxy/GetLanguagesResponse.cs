using SellerApp.Code.Model;
using System.Collections.Generic;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Response to the get of languages service
    /// </summary>
    public class GetLanguagesResponse
    {
        /// <summary>
        /// Deserialized directly from the response's "data" array.
        /// </summary>
        public List<Language> Languages { get; private set; }

        public GetLanguagesResponse(List<Language> languages)
        {
            Languages = languages;
        }
    }
}
