using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MediaCUB;
using Xunit;

namespace MediaCUB.Tests
{
    /// <summary>
    /// Runs Rtmpdump against a closed local port and expects the error output to come back through
    /// DataReceivedEvent.
    /// </summary>
    public class RtmpdumpTests
    {
        [Fact]
        public void RtmpdumpRunsWithTheFieldsAndRaisesItsErrors()
        {
            // A free port is found and closed again, so the connection to it is refused and
            // rtmpdump reports an error.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            string path = Path.Combine(Path.GetTempPath(), "MediaCUB-rtmpdump-test.flv");
            string url = "rtmp://127.0.0.1:" + port + "/ondemand/video";

            Rtmpdump r = new Rtmpdump(path, url, "http://127.0.0.1/player.swf", true, true);
            r.app = "ondemand";
            r.flashVer = "WIN 10,0,22,87";
            object errorSender = null;
            ManualResetEvent error = new ManualResetEvent(false);
            r.DataReceivedEvent += (sender, e) =>
            {
                if (e.Data != null && e.Data.Contains("ERROR"))
                {
                    errorSender = sender;
                    error.Set();
                }
            };

            Process process = r.Start();

            // The expected command line lists url, output, app, swf and flashVer in this order,
            // with "-e" last.
            Assert.Equal("-r \"" + url + "\" -o \"" + path + "\" -a \"ondemand\" -W \"http://127.0.0.1/player.swf\" -f \"WIN 10,0,22,87\" -e", process.StartInfo.Arguments);
            Assert.True(error.WaitOne(20000));
            // The event's sender must be the Rtmpdump object itself, not the process.
            Assert.Same(r, errorSender);
            Assert.True(process.WaitForExit(20000));
        }
    }
}
