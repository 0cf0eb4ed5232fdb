using System.Net;
using MediaCUB;
using MediaCUB.Properties;
using Xunit;

namespace MediaCUB.Tests
{
    /// <summary>
    /// Checks how outils.GetProxy builds the proxy from the proxy address, user and encrypted
    /// password in Settings.
    /// </summary>
    public class ProxyTests
    {
        [Fact]
        public void ProxyFromSettingsUsesTheDecryptedPassword()
        {
            Settings.Default.MediaCUBProxy = "http://127.0.0.1:3128/";
            Settings.Default.MediaCUBProxyUser = "utilisateur";
            // The setting holds only the encrypted form; the last assertion checks it differs from
            // the clear text.
            Settings.Default.MediaCUBProxyPass = Crypto.EncryptString(Crypto.ToSecureString("secret"));

            WebProxy proxy = Assert.IsType<WebProxy>(outils.GetProxy());

            Assert.Equal("http://127.0.0.1:3128/", proxy.Address.ToString());
            NetworkCredential credential = Assert.IsType<NetworkCredential>(proxy.Credentials);
            Assert.Equal("utilisateur", credential.UserName);
            // GetProxy must decrypt the stored value back to "secret".
            Assert.Equal("secret", credential.Password);
            Assert.NotEqual("secret", Settings.Default.MediaCUBProxyPass);
        }

        [Fact]
        public void NoProxySettingGivesTheSystemProxyWithoutTheSettingsCredentials()
        {
            // With an empty address the user setting is ignored: a proxy is still returned, but
            // with no credentials.
            Settings.Default.MediaCUBProxy = "";
            Settings.Default.MediaCUBProxyUser = "utilisateur";
            Settings.Default.MediaCUBProxyPass = "";

            IWebProxy proxy = outils.GetProxy();

            Assert.NotNull(proxy);
            Assert.Null(proxy.Credentials);
        }
    }
}
