/*
 * Tests the add-in's update check against a one-shot HTTP server on the loopback address that
 * serves the published version text. CheckAgainstServer finds a free port, points the shared
 * UpdateInfoUrl setting at it, answers exactly one request on a background thread, then runs
 * UpdateCheck with the current version. Because the setting and ExDEGAUpdater.New are static, each
 * check must write the URL before calling UpdateCheck.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ExcelAddIn1.Tests
{
    public class UpdaterTests
    {
        /// <summary>Serves version.info with this text on 127.0.0.1 while the check runs.</summary>
        private static bool CheckAgainstServer(string published, string current)
        {
            // Binding to port 0 lets the system pick an unused port; the listener is stopped at
            // once so HttpListener can bind that same port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // The thread answers only the first request, writing the text as UTF-8, and Join
                // waits at most 5 seconds for it.
                var serving = new Thread(() =>
                {
                    var context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(published);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                serving.Start();
                Properties.Settings.Default.UpdateInfoUrl = "http://127.0.0.1:" + port + "/version.info";
                bool result = ExDEGAUpdater.UpdateCheck(current);
                serving.Join(5000);
                return result;
            }
        }

        [Fact]
        public void NewerPublishedVersionIsReported()
        {
            Assert.True(CheckAgainstServer("1.2.0.0", "1.1.0.0"));
            Assert.Equal("1.2.0.0", ExDEGAUpdater.New);
            Assert.True(CheckAgainstServer("1.10.0.0", "1.9.0.0"));
        }

        [Fact]
        public void SamePublishedVersionIsNot()
        {
            Assert.False(CheckAgainstServer("1.1.0.0", "1.1.0.0"));
            // A trailing newline in the published file must not make an equal version look
            // different.
            Assert.False(CheckAgainstServer("1.1.0.0\n", "1.1.0.0"));
        }

        [Fact]
        public void NoServerAnsweringGivesNoUpdate()
        {
            // No listener is started on this port, so the request cannot connect; UpdateCheck must
            // return false for this and must not throw.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Properties.Settings.Default.UpdateInfoUrl = "http://127.0.0.1:" + port + "/version.info";

            Assert.False(ExDEGAUpdater.UpdateCheck("1.1.0.0"));
        }
    }
}
