using System.Collections.Generic;

namespace SellerApp.Code.Proxy
{

    /// <summary>
    /// Response to the get translations service.
    /// </summary>
    public class GetTranslationsResponse
    {
        /// <summary>
        /// Keys are property names from the response's "data" object.
        /// </summary>
        public Dictionary<string, string> Translations { get; private set; }

        public GetTranslationsResponse(Dictionary<string, string> translations)
        {
            Translations = translations;
        }
    }

}
