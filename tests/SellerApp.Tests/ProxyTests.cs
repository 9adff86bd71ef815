using SellerApp.Code.Proxy;
using Xunit;

namespace SellerApp.Tests
{
    public class ProxyTests
    {
        [Fact]
        public void SigninWithTheSellersCredentialsGivesTheUserAndTheShop()
        {
            using (Services.Start())
            {
                BaseServiceProxy.InitializeServiceProxy("device-1", "Unix 6.1");
                var response = new SellerProxy().SigninSeller("lucia@tienda.example", "mostrador1", "device-1").Result;

                Assert.Equal(SigninResultCodes.UserLogged, response.Code);
                Assert.Equal("Lucía Martín", response.User.Name);
                Assert.Equal("Tienda Centro", response.User.Shop.Name);
                Assert.Equal(20, response.User.Shop.Capacity);
            }
        }

        [Fact]
        public void TranslationsOfTheDefaultLanguageArrive()
        {
            using (Services.Start())
            {
                BaseServiceProxy.InitializeServiceProxy("device-1", "Unix 6.1");
                var response = new GeneralProxy().GetTranslations("es").Result;

                Assert.Equal("Entrar", response.Translations["signinPage_signin"]);
            }
        }
    }
}
