namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Excepción de credenciales no válidas en el proxy.
    /// </summary>
    public class InvalidCredentialsException : ServiceProxyException
    {
        /// <summary>
        /// Derives from ServiceProxyException, so the response handling rethrows it unchanged
        /// instead of wrapping it.
        /// </summary>
        public InvalidCredentialsException(string message) : base(message)
        {

        }
    }
}
