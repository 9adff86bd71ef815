/*
 * Outcome of changing current capacity: 0 means error, 1 means changed.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum ChangeCurrentCapacityResultCodes
    {
        Error = 0,
        Changed = 1
    }
}
