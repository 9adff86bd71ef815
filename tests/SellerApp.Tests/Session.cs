using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SellerApp.Code.Model;
using SellerApp.Code.ViewModel;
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

        public Session(bool signedIn = false, Action<ShopServer> prepare = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("sellerapp-").FullName);
            Server = Services.Start();
            prepare?.Invoke(Server);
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
        public int Number(string text) => number(Screen.Split('\n').First(l => l.Contains(text) && l.Contains("[")));

        /// <summary>Opens the main page's tab whose label is given (AFORO, QR, COLA).</summary>
        public string Tab(string label) =>
            Do($"tap {number(Screen.Split('\n').SkipWhile(l => l != label).First(l => l.Contains("] button")))}");

        static int number(string line) => int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);

        /// <summary>The capacity gauge of the main page, with the figures it shows.</summary>
        public CapacityView Gauge => ((NavigationPage)Phone.App.MainPage).CurrentPage.FindByName<CapacityView>("capacityView");

        public MainPageViewModel ViewModel => (MainPageViewModel)Gauge.BindingContext;

        /// <summary>
        /// A time today, minutes from now, as the server writes it: near midnight, the last minutes of today; in the
        /// hour after midnight, which the app reads as "no time" for appointments, later minutes from one o'clock.
        /// </summary>
        public static string Today(int minutes)
        {
            var time = DateTime.Now.Hour == 0 && minutes > 0 ? DateTime.Today.AddHours(1).AddMinutes(minutes) : DateTime.Now.AddMinutes(minutes);
            return (time.Date == DateTime.Today ? time : DateTime.Today.AddMinutes(23 * 60 + 58)).ToString("yyyy-MM-ddTHH:mm:ss");
        }

        public void Dispose()
        {
            Phone.Dispose();
            Server.Dispose();
        }
    }
}
