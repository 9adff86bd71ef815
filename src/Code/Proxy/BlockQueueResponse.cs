/*
 * Immutable result of a queue-block call: a result code and an optional message, which stays null
 * when the constructor gets none.
 */
namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Block queue response.
    /// </summary>
    public class BlockQueueResponse
    {
        public BlockQueueResponseResultCodes Code { get; private set; }
        public string Message { get; private set; }

        public BlockQueueResponse(BlockQueueResponseResultCodes code, string message = null)
        {
            Code = code;
            Message = message;
        }
    }
}
