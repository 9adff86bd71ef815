// Stand-in for the Plugin.PushNotification plug-in. The phone stand-in plays the push service: it hands a token
// (RefreshToken) and delivers the messages typed to it (Receive).
using System;
using System.Collections.Generic;
using Plugin.PushNotification.Abstractions;

namespace Plugin.PushNotification
{
    public static class CrossPushNotification
    {
        /// <summary>
        /// The phone sets a new one for each launch of the app.
        /// </summary>
        public static IPushNotification Current { get; set; } = new PushNotificationManager();
    }

#pragma warning disable CS0067 // the push service stand-in raises no errors and opens no messages
    public class PushNotificationManager : IPushNotification
    {
        /// <summary>
        /// Stays null until RefreshToken is called, whereas the real plug-in fills it from the
        /// platform's push registration.
        /// </summary>
        public string Token { get; private set; }

        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;

        public void RefreshToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        public void Receive(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(data));
    }
}

namespace Plugin.PushNotification.Abstractions
{
    public interface IPushNotification
    {
        string Token { get; }

        event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;
    }

    public class PushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; }

        public PushNotificationTokenEventArgs(string token) => Token = token;
    }

    public class PushNotificationErrorEventArgs : EventArgs
    {
        public string Message { get; }

        public PushNotificationErrorEventArgs(string message) => Message = message;
    }

    public class PushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; }

        public PushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;
    }

    public class PushNotificationResponseEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; }

        public PushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;
    }
}
