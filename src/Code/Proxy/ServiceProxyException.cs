using System;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Represent a exception with a app logic running in proxy.
    /// </summary>
    public class ServiceProxyException : Exception
    {
        /// <summary>
        /// The proxy rethrows this type unchanged, so callers can tell app-logic failures apart
        /// from wrapped transport or parsing errors.
        /// </summary>
        public ServiceProxyException(string message) : base(message)
        {
        }
    }
}
