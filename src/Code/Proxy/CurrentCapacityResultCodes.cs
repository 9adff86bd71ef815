/*
 * Capacity check outcome: 0 means error, 1 room available, 2 none.
 */
using System.Net.Http;

namespace SellerApp.Code.Proxy
{
    public enum CurrentCapacityResultCodes
    {
        Error = 0,
        HasRoom = 1,
        HasnotRoom = 2
    }
}
