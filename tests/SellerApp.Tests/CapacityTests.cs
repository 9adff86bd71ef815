/*
 * Each test drives the capacity tab through a signed-in Session and checks two things after each
 * tap: the screen text and the server's shop values. The prepare callback edits the server's shop
 * before the screen is read, which lets a test start from a chosen count or change the server
 * behind the app's back.
 */
using Xunit;

namespace SellerApp.Tests
{
    public class CapacityTests
    {
        [Fact]
        public void CapacityTabShowsTheShopAndTodaysHours()
        {
            using (var session = new Session(signedIn: true, prepare: server =>
            {
                // All three day kinds get the same slot, so the expected hours hold on whichever
                // weekday the test runs.
                foreach (var day in new[] { "normal", "saturday", "sunday" })
                {
                    server.Shop[day + "_from_time_1"] = "00:00";
                    server.Shop[day + "_to_time_1"] = "23:59";
                }
            }))
            {
                // The shop's name appears in capitals, and the opening hours appear on the line
                // below it.
                Assert.Contains("TIENDA CENTRO\n00:00 h  -  23:59 h", session.Screen);
            }
        }

        [Fact]
        public void PlusAndMinusChangeTheServersCountAndTheScreen()
        {
            // Starting at 19 means one tap of + reaches 20, which is the shop's capacity
            // (ProxyTests reads 20). At that point + must turn disabled.
            using (var session = new Session(signedIn: true, prepare: server => server.Shop["current_capacity"] = 19))
            {
                // Do returns the screen after the command. The server adds the increment and
                // answers Ok, so its count, the gauge and the disabled + all show 20.
                Assert.Contains("button + (disabled)", session.Do($"tap {session.Number("button +")}"));
                Assert.Equal(20, (int)session.Server.Shop["current_capacity"]);
                Assert.Equal(20, session.Gauge.Value);

                session.Do($"tap {session.Number("button -")}");
                Assert.Equal(19, (int)session.Server.Shop["current_capacity"]);
                Assert.Equal(19, session.Gauge.Value);
            }
        }

        [Fact]
        public void MinusStopsAtZeroAndARefusalShowsAnAlert()
        {
            // At 0, minus is disabled from the first screen.
            using (var session = new Session(signedIn: true, prepare: server => server.Shop["current_capacity"] = 0))
            {
                Assert.Contains("button - (disabled)", session.Screen);
                // The app still believes the count is 0. Its + asks for an increment of 1, but the
                // server computes 20 + 1 = 21, which is over the capacity of 20. The server
                // refuses, and the app shows its alert.
                session.Server.Shop["current_capacity"] = 20;
                Assert.Contains("ALERT : No se ha podido cambiar el aforo actual de la tienda.", session.Do($"tap {session.Number("button +")}"));
            }
        }

        [Fact]
        public void BlockAndUnblockFollowTheServer()
        {
            using (var session = new Session(signedIn: true))
            {
                var blocked = session.Do($"tap {session.Number("BLOQUEAR AFORO")}");
                Assert.Contains("DESBLOQUEAR AFORO", blocked);
                Assert.Contains("button - (disabled)", blocked);
                Assert.Contains("button + (disabled)", blocked);
                Assert.Equal(1, (int)session.Server.Shop["is_capacity_blocked"]);

                var unblocked = session.Do($"tap {session.Number("DESBLOQUEAR AFORO")}");
                // The block button is back under its number 2. The line "button +" without
                // "(disabled)" proves both buttons work again.
                Assert.Contains("[2] button BLOQUEAR AFORO", unblocked);
                Assert.Contains("button +\n", unblocked);
                Assert.Equal(0, (int)session.Server.Shop["is_capacity_blocked"]);
            }
        }
    }
}
