/*
 * Outcome of registering a push token: 0 means error, 1 updated.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum UpdatePushTokenResponseCodes
    {
        Error = 0,
        Updated = 1
    }
}
