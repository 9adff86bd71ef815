/*
 * Runs the queue tab against a server whose entries are redated relative to now. It checks time
 * ordering, new-entry counting, pausing, deletion from the action sheet, row moves, call and
 * WhatsApp links, and push messages.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using ShopServices;
using Xunit;

namespace SellerApp.Tests
{
    public class QueueTests
    {
        /// <summary>Ana in two minutes, Bruno in one, Carmen with no time, David earlier today.</summary>
        static void todaysQueue(ShopServer server)
        {
            // Entry 103 keeps no appointment time but is created a minute ago. Entry 104 was due a
            // minute ago, so it is dropped from today's upcoming list.
            JToken entry(int id) => server.Queue.First(e => (int)e["ID"] == id);
            entry(101)["dated_at"] = Session.Today(2);
            entry(102)["dated_at"] = Session.Today(1);
            entry(103)["entry_timestamp"] = Session.Today(-1);
            entry(104)["dated_at"] = Session.Today(-1);
        }

        static Session queueTab()
        {
            var session = new Session(signedIn: true, prepare: todaysQueue);
            session.Tab("COLA");
            return session;
        }

        static string[] names(Session session) => session.ViewModel.QueueEntries.Select(e => e.AssociateName).ToArray();

        [Fact]
        public void QueueShowsTodaysUpcomingEntriesInTimeOrderAndPullAddsANewCustomer()
        {
            // A phone whose culture writes times with a 12-hour clock, its time zone putting it at two in the afternoon:
            // as text, Carmen's "11:59 PM" comes before Bruno's "2:01 PM".
            var culture = CultureInfo.CurrentCulture;
            // Culture and TZ are saved so the finally block can restore them for the tests that
            // follow.
            var zone = Environment.GetEnvironmentVariable("TZ");
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern = "h:mm tt";
            // Etc/GMT signs are inverted, so "Etc/GMT-4" is four hours ahead of UTC. At 10 UTC the
            // value is 10 - 14 = -4, which makes local time 14:xx. The result always falls between
            // Etc/GMT-14 and Etc/GMT+9, and all of those zones exist.
            Environment.SetEnvironmentVariable("TZ", $"Etc/GMT{DateTime.UtcNow.Hour - 14:+0;-0}");
            // TimeZoneInfo.Local is cached, so it only picks up the new TZ after the cache is
            // cleared.
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var session = queueTab())
                {
                    // Bruno is due in 1 minute, Ana in 2, and undated Carmen goes last. This order
                    // is by time, not by the 12-hour text. David's past appointment is gone.
                    Assert.Equal(new[] { "Bruno Díaz", "Ana Pérez", "Carmen Ruiz" }, names(session));
                    Assert.Contains("CITA PREVIA", session.Screen);
                    Assert.Equal(0, session.ViewModel.NewEntriesCount);

                    // The customer joins on the server only. The app learns of her through the
                    // pull.
                    session.Server.Join("Eva Sanz", "600111222", null, 0);
                    Assert.Contains("Eva Sanz", session.Do("pull"));
                    // One entry appeared since the last load. Leaving the tab and coming back
                    // resets the count to 0.
                    Assert.Equal(1, session.ViewModel.NewEntriesCount);

                    session.Tab("AFORO");
                    session.Tab("COLA");
                    Assert.Equal(0, session.ViewModel.NewEntriesCount);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void PauseAndResumeTheQueue()
        {
            using (var session = queueTab())
            {
                Assert.Contains("ACTIVAR COLA", session.Do($"tap {session.Number("PAUSAR COLA")}"));
                Assert.True(session.Server.IsQueuePaused);
                Assert.Contains("PAUSAR COLA", session.Do($"tap {session.Number("ACTIVAR COLA")}"));
                Assert.False(session.Server.IsQueuePaused);
            }
        }

        [Fact]
        public void LongPressOnAnEntrysIconDeletesItAfterTheActionSheet()
        {
            using (var session = queueTab())
            {
                // Element 3 is Bruno's icon. The long press opens an action sheet titled with his
                // name, and its first option deletes him on the server too.
                Assert.Contains("ACTION SHEET Bruno Díaz:", session.Do("hold 3"));
                session.Do("tap 1");
                Assert.Equal(new[] { "Ana Pérez", "Carmen Ruiz" }, names(session));
                Assert.DoesNotContain(session.Server.Queue, e => (int)e["ID"] == 102);
            }
        }

        [Fact]
        public void RowsOfTheQueueCanBeReordered()
        {
            using (var session = queueTab())
            {
                // Moving row 1 to position 3 puts Bruno after Carmen.
                session.Do("move 1 3");
                Assert.Equal(new[] { "Ana Pérez", "Carmen Ruiz", "Bruno Díaz" }, names(session));
            }
        }

        [Fact]
        public void CallAndWhatsappOpenTheirLinks()
        {
            using (var session = queueTab())
            {
                // Row 1 is Bruno, a foreign number: call button 4, WhatsApp button 5.
                session.Do("tap 4", "tap 5");
                // The call link keeps the plus sign. The WhatsApp link keeps only the digits.
                Assert.Equal(new[] { "tel:+447700900123", "https://wa.me/447700900123" }, session.Phone.Links);
            }
        }

        [Fact]
        public void PushMessagesUpdateTheScreens()
        {
            using (var session = queueTab())
            {
                // A confirmation for 101 sets IsConfirmed. An arrival for 103 shows the on-shop
                // icon.
                session.Do("push shop_entry_confirmed entry=101", "push shop_entry_here entry=103");
                Assert.True(session.ViewModel.QueueEntries.First(e => e.Entry.Id == 101).Entry.IsConfirmed);
                Assert.Contains("image queue-item-on-shop.png", session.Screen);

                session.Server.Join("Eva Sanz", "600111222", null, 0);
                Assert.Contains("Eva Sanz", session.Do("push shop_queue_changed"));

                session.Server.Shop["current_capacity"] = 7;
                // A capacity push naming this device is not refetched, so the gauge keeps its
                // earlier 5. The same push with no device named loads the server's 7.
                session.Do($"push shop_capacity_changed who={SellerApp.Code.Classes.SellerAppContext.Current.DeviceToken}");
                Assert.Equal(5, session.Gauge.Value);
                session.Do("push shop_capacity_changed");
                Assert.Equal(7, session.Gauge.Value);
            }
        }
    }
}
