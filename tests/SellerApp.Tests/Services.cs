using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SellerApp.Code.Proxy;
using ShopServices;

namespace SellerApp.Tests
{
    /// <summary>
    /// Starts the shop services stand-in on a free loopback port and points the app at it.
    /// </summary>
    static class Services
    {
        public static ShopServer Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new ShopServer(Path.Combine(AppContext.BaseDirectory, "shopdata.json"), port, null);
            server.Start();
            BaseServiceProxy.ServicesHost = server.Address;
            return server;
        }
    }
}
