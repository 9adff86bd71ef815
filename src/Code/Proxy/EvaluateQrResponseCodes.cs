/*
 * QR evaluation outcome: 0 means error, otherwise queue, click-and-collect or return.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum EvaluateQrResponseCodes
    {
        Error = 0,
        Queue = 1,
        ClickAndCollect = 2,
        Return = 3
    }
}
