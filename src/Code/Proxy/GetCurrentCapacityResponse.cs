/*
 * Result of reading the current capacity. The message constructor leaves IsCapacityBlocked false
 * and CurrentCapacity 0, while the capacity constructor leaves Message null, so callers should
 * read the fields that match Code.
 */
namespace SellerApp.Code.Proxy
{
    public class GetCurrentCapacityResponse
    {
        public CurrentCapacityResultCodes Code { get; private set; }
        public bool IsCapacityBlocked { get; private set; }
        public int CurrentCapacity { get; private set; }
        public string Message { get; private set; }

        public GetCurrentCapacityResponse(CurrentCapacityResultCodes code, string message = null)
        {
            Code = code;
            Message = message;
        }

        public GetCurrentCapacityResponse(CurrentCapacityResultCodes code, bool isCapacityBlocked, int currentCapacity)
        {
            Code = code;
            IsCapacityBlocked = isCapacityBlocked;
            CurrentCapacity = currentCapacity;
        }
    }
}
