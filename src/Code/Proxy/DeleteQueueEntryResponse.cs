/*
 * Immutable result of deleting a queue entry, carrying only its result code.
 */
namespace SellerApp.Code.Proxy
{
    public class DeleteQueueEntryResponse
    {
        public DeleteQueueEntryResponseCodes Code { get; private set; }

        public DeleteQueueEntryResponse(DeleteQueueEntryResponseCodes code)
        {
            Code = code;
        }
    }
}
