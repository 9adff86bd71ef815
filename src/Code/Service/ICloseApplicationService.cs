/*
 * Contract for a service that closes the application on request.
 */
namespace SellerApp.Code.Service
{
    public interface ICloseApplicationService
    {
        void CloseApplication();
    }
}
