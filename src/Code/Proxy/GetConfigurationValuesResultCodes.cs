/*
 * Outcome of fetching configuration values: 0 means error, 1 values returned.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum GetConfigurationValuesResultCodes
    {
        Error = 0,
        Values = 1
    }
}
