/*
 * Result of a queue request: a result code and the list of entries, which stays null when none is
 * passed.
 */
using SellerApp.Code.Model;
using System.Collections.Generic;

namespace SellerApp.Code.Proxy
{
    public class GetQueueResponse
    {
        public GetQueueResultCodes Code { get; private set; }
        public List<QueueEntry> Entries { get; private set; }

        public GetQueueResponse(GetQueueResultCodes code, List<QueueEntry> entries = null)
        {
            Code = code;
            Entries = entries;
        }
    }
}
