/*
 * Outcome of the block-queue request: 0 means error, 1 means changed.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum BlockQueueResponseResultCodes
    {
        Error = 0,
        Changed = 1
    }
}
