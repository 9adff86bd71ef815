// Stand-in for Xamarin.Essentials.PhoneDialer and FeatureNotSupportedException: the dialer is a tel: link that
// the platform opens through Device.OpenUri.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Device.OpenUri(new Uri("tel:" + number.Replace(" ", "")));
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
