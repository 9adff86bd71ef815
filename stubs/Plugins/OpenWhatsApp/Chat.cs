// Stand-in for the Xamarin.Forms.OpenWhatsApp plug-in: a WhatsApp chat link for the number, opened through
// Device.OpenUri.
using System;
using System.Linq;

namespace Xamarin.Forms.OpenWhatsApp
{
    public static class Chat
    {
        public static void Open(string number, string message = null)
        {
            var digits = new string(number.Where(char.IsDigit).ToArray());
            var text = string.IsNullOrEmpty(message) ? "" : "?text=" + Uri.EscapeDataString(message);
            Device.OpenUri(new Uri($"https://wa.me/{digits}{text}"));
        }
    }
}
