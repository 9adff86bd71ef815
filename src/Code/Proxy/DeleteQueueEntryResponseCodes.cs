/*
 * Outcome of deleting a queue entry: 0 means error, 1 deleted.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum DeleteQueueEntryResponseCodes
    {
        Error = 0,
        Deleted = 1
    }
}
