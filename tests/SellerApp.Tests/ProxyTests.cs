/*
 * Calls the app's proxies against the services started by Services.Start and checks what the app
 * decodes from the replies. One test only reads the form a proxy would post, with no server.
 */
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
                // The device token and system text are set before any proxy call in these tests.
                BaseServiceProxy.InitializeServiceProxy("device-1", "Unix 6.1");
                // These are the data file's seller credentials. The server accepts them only if
                // the password arrives encoded in the form samePassword rebuilds.
                var response = new SellerProxy().SigninSeller("lucia@tienda.example", "mostrador1", "device-1").Result;

                Assert.Equal(SigninResultCodes.UserLogged, response.Code);
                Assert.Equal("Lucía Martín", response.User.Name);
                Assert.Equal("Tienda Centro", response.User.Shop.Name);
                Assert.Equal(20, response.User.Shop.Capacity);
            }
        }

        /// <summary>A proxy of one encoded service, to read the form it posts.</summary>
        class EncodedServiceProxy : BaseServiceProxy
        {
            /// <summary>
            /// Registering the service as encoded makes its request travel in the request_id field,
            /// as the assertion below expects.
            /// </summary>
            protected override void RegisterServices() => RegisterEncodedServiceData("service_test_encoded");

            public string Form(string request) => GetPostDataForService("service_test_encoded", request).ReadAsStringAsync().Result;
        }

        [Fact]
        public void EachCallOfAnEncodedServicePostsOnlyItsOwnRequest()
        {
            var proxy = new EncodedServiceProxy();
            // The first call's request must not linger: the second form must hold only
            // "request_id=second".
            proxy.Form("first");
            Assert.Equal("request_id=second", proxy.Form("second"));
        }

        [Fact]
        public void TranslationsOfTheDefaultLanguageArrive()
        {
            using (Services.Start())
            {
                BaseServiceProxy.InitializeServiceProxy("device-1", "Unix 6.1");
                var response = new GeneralProxy().GetTranslations("es").Result;

                // "es" is matched against the language codes, and the key comes from that
                // language's translations.
                Assert.Equal("Entrar", response.Translations["signinPage_signin"]);
            }
        }
    }
}
