/*
 * Sign-in outcome; 0, the default value, reads as Error, and initializeUser accepts only
 * UserLogged.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum SigninResultCodes
    {
        Error = 0,
        UserLogged = 1
    }
}
