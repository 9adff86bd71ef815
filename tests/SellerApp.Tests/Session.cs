using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SellerApp.Code.Model;
using SellerApp.Views;
using ShopServices;
using Xamarin.Forms;

namespace SellerApp.Tests
{
    /// <summary>
    /// A new install of the app on the phone stand-in, against the shop services started in this process.
    /// </summary>
    sealed class Session : IDisposable
    {
        public ShopServer Server { get; }
        public Phone.Phone Phone { get; } = new Phone.Phone();
        public string Screen { get; private set; }

        public Session(bool signedIn = false, bool newInstall = true)
        {
            if (newInstall)
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("sellerapp-").FullName);
            Server = Services.Start();
            if (signedIn)
                new User { Email = "lucia@tienda.example", Password = "mostrador1" }.SaveUserData().Wait();
            Screen = Phone.Start(Server.Address);
        }

        public string Do(params string[] lines)
        {
            foreach (var line in lines)
                Screen = Phone.Do(line);
            return Screen;
        }

        /// <summary>The number of the first button or entry whose line holds the text.</summary>
        public int Number(string text) =>
            int.Parse(Regex.Match(Screen.Split('\n').First(l => l.Contains(text) && l.Contains("[")), @"\[(\d+)\]").Groups[1].Value);

        /// <summary>The capacity gauge of the main page, with the figures it shows.</summary>
        public CapacityView Gauge => ((NavigationPage)Phone.App.MainPage).CurrentPage.FindByName<CapacityView>("capacityView");

        public void Dispose()
        {
            Phone.Dispose();
            Server.Dispose();
        }
    }
}
