/*
 * Checks two things in MainPageViewModel. First, which opening slot ShopTimming shows; this test
 * rewrites the signed-in user's shop in memory. Second, which queue entries the view model keeps
 * for today; this test edits the server's queue before the session loads it.
 */
using System;
using System.Linq;
using SellerApp.Code.Classes;
using Xunit;

namespace SellerApp.Tests
{
    public class MainPageViewModelTests
    {
        [Fact]
        public void OpeningHoursShowTheFirstSlotUntilItEndsThenTheSecondThenADash()
        {
            using (var session = new Session(signedIn: true))
            {
                var shop = SellerAppContext.Current.User.Shop;
                // Sets the same two slots for normal days, Saturdays and Sundays so the weekday
                // does not matter, then reads ShopTimming again.
                string hours(string toTime1, string toTime2)
                {
                    shop.NormalFromTime1 = shop.SaturdayFromTime1 = shop.SundayFromTime1 = "00:00";
                    shop.NormalToTime1 = shop.SaturdayToTime1 = shop.SundayToTime1 = toTime1;
                    shop.NormalFromTime2 = shop.SaturdayFromTime2 = shop.SundayFromTime2 = "00:00";
                    shop.NormalToTime2 = shop.SaturdayToTime2 = shop.SundayToTime2 = toTime2;
                    return session.ViewModel.ShopTimming;
                }

                // The first slot has not ended, so it is the one shown.
                Assert.Equal("00:00 h  -  23:59 h", hours("23:59", "23:59"));
                // The first slot ends at 00:00, so it has already ended and the second slot is
                // shown.
                Assert.Equal("00:00 h  -  23:58 h", hours("00:00", "23:58"));
                // Both slots end at 00:00, so nothing is left today and the text is a dash.
                Assert.Equal("-", hours("00:00", "00:00"));
            }
        }

        [Fact]
        public void AppointmentsAtMidnightOrWithoutADateStayForTheWholeDay()
        {
            // This is the same text format the server writes its timestamps in.
            var today = DateTime.Today.ToString("yyyy-MM-ddTHH:mm:ss");
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss");
            using (var session = new Session(signedIn: true, prepare: server =>
            {
                // Every entry becomes an appointment (type 1) created today. Only the dates set
                // below then decide what stays.
                foreach (var entry in server.Queue)
                {
                    entry["entry_type"] = 1;
                    entry["entry_timestamp"] = today;
                }
                server.Queue[0]["dated_at"] = today;     // Ana: an appointment at midnight
                server.Queue[1]["dated_at"] = null;      // Bruno: an appointment with no date
                server.Queue[2]["dated_at"] = null;      // Carmen: the same, made yesterday
                server.Queue[2]["entry_timestamp"] = yesterday;
                server.Queue[3]["dated_at"] = yesterday; // David: yesterday's appointment
            }))
            {
                var entries = session.ViewModel.QueueEntries;
                // Carmen's entry was made yesterday and David's appointment was yesterday, so only
                // Ana and Bruno remain.
                Assert.Equal(new[] { "Ana Pérez", "Bruno Díaz" }, entries.Select(e => e.AssociateName));
                // A midnight appointment and an undated one both end up at 23:59 today.
                Assert.All(entries, e => Assert.Equal(DateTime.Today.AddHours(23).AddMinutes(59), e.Entry.AppointedDate));
            }
        }
    }
}
