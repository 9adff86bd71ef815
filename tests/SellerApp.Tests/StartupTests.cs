/*
 * Checks what the app shows right after Phone.Start. A fresh install lands on the sign-in page,
 * and saved credentials lead to the main page with the gauge figures. On a second start, the texts
 * are read from SQLite. The tests also check that resuming the app fetches changed figures and
 * that a push message reaches MessagingCenter once.
 */
using System.Collections.Generic;
using SellerApp.Code.Classes;
using Xamarin.Forms;
using Xunit;

namespace SellerApp.Tests
{
    public class StartupTests
    {
        [Fact]
        public void NewInstallStartsOnTheSigninPageWithItsPushTokenOnTheServer()
        {
            using (var session = new Session())
            {
                Assert.Contains("== SigninPage ==", session.Screen);
                // The server stores the phone's push token under the device token held by
                // SellerAppContext.Current.
                Assert.Equal(session.Phone.Push.Token, session.Server.PushTokens[SellerAppContext.Current.DeviceToken]);
            }
        }

        [Fact]
        public void StoredCredentialsLandOnTheMainPageWithTheShopsFigures()
        {
            using (var session = new Session(signedIn: true))
            {
                Assert.Contains("== MainPage ==", session.Screen);
                Assert.Contains("Lucía Martín", session.Screen);
                Assert.Contains("canvas ", session.Screen);
                // The values 5 and 20 are read from the gauge bound to the main page's view model.
                Assert.Equal(5, session.Gauge.Value);
                Assert.Equal(20, session.Gauge.Capacity);
            }
        }

        [Fact]
        public void FirstLaunchTakesTheDefaultLanguageAndTheNextStartReadsItFromTheDatabase()
        {
            using (var session = new Session())
            {
                Assert.Contains("[3] button Entrar", session.Screen);
            }
            // This Phone is created outside a Session, but XDG_DATA_HOME is a process variable set
            // by the first Session, so it reads the same database. ServicesHost still points at
            // the disposed server.
            using (var offline = new Phone.Phone())
            {
                // The server of the first start is gone: the texts come from SQLite.
                Assert.Contains("[3] button Entrar", offline.Start(SellerApp.Code.Proxy.BaseServiceProxy.ServicesHost));
            }
        }

        [Fact]
        public void ResumeShowsWhatChangedOnTheServer()
        {
            using (var session = new Session(signedIn: true))
            {
                session.Do("sleep");
                // The capacity changes while the app is asleep, so the gauge can only show 9 if
                // resume fetches the figures again.
                session.Server.Shop["current_capacity"] = 9;
                Assert.Contains("== MainPage ==", session.Do("resume"));
                Assert.Equal(9, session.Gauge.Value);

                // After the resume, a push message is still forwarded once.
                var forwarded = 0;
                // The session object is the subscriber key. Unsubscribing before the assert stops
                // the shared MessagingCenter from counting messages for other tests.
                MessagingCenter.Subscribe<SellerAppContext, IDictionary<string, object>>(session, "shop_capacity_changed", (context, data) => forwarded++);
                session.Do("push shop_capacity_changed");
                MessagingCenter.Unsubscribe<SellerAppContext, IDictionary<string, object>>(session, "shop_capacity_changed");
                Assert.Equal(1, forwarded);
            }
        }
    }
}
