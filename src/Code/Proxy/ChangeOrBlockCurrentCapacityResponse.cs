/*
 * Immutable result of changing or blocking the current capacity, holding a result code and an
 * optional message that defaults to null.
 */
namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Block or change current capacity response.
    /// </summary>
    public class ChangeOrBlockCurrentCapacityResponse
    {
        public ChangeCurrentCapacityResultCodes Code { get; private set; }
        public string Message { get; private set; }

        public ChangeOrBlockCurrentCapacityResponse(ChangeCurrentCapacityResultCodes code, string message = null)
        {
            Code = code;
            Message = message;
        }
    }
}
