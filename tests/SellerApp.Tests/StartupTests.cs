using SellerApp.Code.Classes;
using SellerApp.Code.ViewModel;
using SellerApp.Pages;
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
                var viewModel = (MainPageViewModel)((NavigationPage)session.Phone.App.MainPage).CurrentPage.BindingContext;
                Assert.Equal(5, viewModel.ShopCurrentCapacity);
                Assert.Equal(20, viewModel.ShopCapacity);
            }
        }
    }
}
