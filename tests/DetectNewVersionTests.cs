/*
 * Checks that the update file's first line is compared with the assembly version and that its
 * second line is returned as the download address, using a local HTTP server.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DetectNewVersionSpace;
using MediaCUB.Properties;
using Xunit;

namespace MediaCUB.Tests
{
    public class DetectNewVersionTests
    {
        [Theory]
        [InlineData("99.0", true)]
        [InlineData("1.0.0.0", false)] // the version of MediaCUB itself
        public void UpdateFileVersionIsComparedWithTheProgram(string version, bool expected)
        {
            // Port 0 lets the system choose a free port, which is released and then used for the
            // HttpListener.
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/version.txt";
            port.Stop();

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url.Replace("version.txt", ""));
                listener.Start();
                Task server = Task.Run(() =>
                {
                    // Two requests are served because NewVersionExist and GetUrlInFile each
                    // download the file again.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(version + "\r\nhttp://127.0.0.1/MediaCUB.zip\r\n");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                Settings.Default.UpdateUrl = url;

                Assert.Equal(expected, DetectNewVersion.NewVersionExist());
                Assert.Equal("http://127.0.0.1/MediaCUB.zip", DetectNewVersion.GetUrlInFile());
                // Fails if the server did not answer both requests within ten seconds.
                Assert.True(server.Wait(10000));
            }
        }
    }
}
