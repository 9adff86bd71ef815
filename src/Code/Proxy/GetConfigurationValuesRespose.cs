/*
 * Result of the configuration values request: a result code plus the list of values. The list
 * stays null unless supplied, as on the Error path in GeneralProxy.
 */
using SellerApp.Code.Model;
using System.Collections.Generic;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Respons of the configuration values request.
    /// </summary>
    public class GetConfigurationValuesRespose
    {
        public GetConfigurationValuesResultCodes Code { get; private set; }
        public List<ConfigurationValue> ConfigurationValues { get; private set; }

        public GetConfigurationValuesRespose(GetConfigurationValuesResultCodes code, List<ConfigurationValue> values = null)
        {
            Code = code;
            ConfigurationValues = values;
        }

    }
}
