/*
 * Result of a password recovery request: whether it succeeded, plus the service's message.
 */
namespace SellerApp.Code.Proxy
{
    public class RecoverPasswordResponse
    {
        public bool Success { get; private set; }
        public string Message { get; private set; }

        public RecoverPasswordResponse(bool success, string message)
        {
            Success = success;
            Message = message;
        }
    }
}
