/*
 * Outcome of fetching the queue: 0 means error, 1 queue returned.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum GetQueueResultCodes
    {
        Error = 0,
        Queue = 1
    }
}
