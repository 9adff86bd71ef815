/*
 * Result of evaluating a QR code. One constructor sets the queue entry and the other sets a
 * message; whichever one is not passed stays null, so readers should check Code before using
 * either.
 */
using SellerApp.Code.Model;

namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Respuesta al evaluar un codigo QR
    /// </summary>
    public class EvaluateQrResponse
    {
        public EvaluateQrResponseCodes Code { get; private set; }
        public QueueEntry Entry { get; private set; }
        public string Message { get; private set; }

        public EvaluateQrResponse(EvaluateQrResponseCodes code, QueueEntry entry)
        {
            Code = code;
            Entry = entry;
        }

        public EvaluateQrResponse(EvaluateQrResponseCodes code, string message)
        {
            Code = code;
            Message = message;
        }
    }
}
