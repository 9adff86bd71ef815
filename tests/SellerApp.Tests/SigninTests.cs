/*
 * Drives the sign-in page by typing into numbered entries and tapping numbered buttons, then
 * checks the screen text for alerts and page headers. Each test gets its own Session, so it starts
 * with an empty data directory and a server on its own port. The tests cover a blank password, a
 * wrong password, a disposed server, password recovery and signing out from the info page.
 */
using SellerApp.Code.Model;
using Xunit;

namespace SellerApp.Tests
{
    public class SigninTests
    {
        [Fact]
        public void SigninNeedsBothFieldsShowsARefusalAndReachesTheMainPage()
        {
            using (var session = new Session())
            {
                // The second command types only whitespace as the password, and button 3 is then
                // expected to stay disabled.
                Assert.Contains("[3] button Entrar (disabled)", session.Do("type 1 lucia@tienda.example", "type 2  "));
                Assert.Contains("ALERT Atención: Los datos introducidos no corresponden", session.Do("type 2 malaclave", "tap 3"));
                // With the alert open, tap 1 answers it before the right password is typed.
                Assert.Contains("== MainPage ==", session.Do("tap 1", "type 2 mostrador1", "tap 3"));
                Assert.Contains("Lucía Martín", session.Screen);
            }
        }

        [Fact]
        public void SigninWithTheServicesGoneShowsAnAlert()
        {
            using (var session = new Session())
            {
                // Disposing the server before sign-in leaves nothing to answer the request, so
                // only the alert's title is checked.
                session.Server.Dispose();
                Assert.Contains("ALERT Atención:", session.Do("type 1 lucia@tienda.example", "type 2 mostrador1", "tap 3"));
            }
        }

        [Fact]
        public void PasswordRecoveryShowsTheServersMessage()
        {
            using (var session = new Session())
            {
                Assert.Contains("ALERT Atención: Te hemos enviado a lucia@tienda.example", session.Do("type 1 lucia@tienda.example", "tap 4"));
            }
        }

        [Fact]
        public void InfoPageShowsVersionAndLinkAndSignoutForgetsTheUserAndClosesTheApp()
        {
            using (var session = new Session(signedIn: true))
            {
                var info = session.Do("tap 1");
                Assert.Contains("Versión 1.0.0", info);
                Assert.Contains("web page https://tienda.example/app-info", info);
                // The sign-out button is found by its label instead of a fixed number.
                Assert.Contains("ALERT Cerrar sesión", session.Do($"tap {session.Number("Cerrar sesión")}"));
                // Tap 1 answers the confirmation alert, after which the phone is closed and no
                // user can be loaded.
                session.Do("tap 1");
                Assert.True(session.Phone.IsClosed);
                Assert.Null(User.LoadUserData().Result);
            }
        }
    }
}
