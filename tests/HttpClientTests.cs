/*
 * Tests Post against an HttpListener on a free loopback port. A pool thread answers exactly one
 * request with the given status and body. The test then checks the returned status and text and
 * the request body and content type the server received. A second test posts to a port with
 * nothing listening.
 */
namespace UserTools.Tests
{
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Xunit;

    public class HttpClientTests
    {
        private const string Body = "{\"app_name\":\"ObnoDor\"}";

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which Stop releases again for the
            // listener or request that follows.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Theory]
        [InlineData(200, "{\"ret\":0}")]
        [InlineData(403, "{\"ret\":1}")]
        public async Task PostGivesStatusAndBody(int status, string reply)
        {
            // HttpListener prefixes must end in "/", and this root prefix also matches the
            // v1/upgrade_check path posted below.
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                string received = null, contentType = null;
                // The server runs on another thread because Post blocks the test thread until the
                // reply has been read.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    received = new StreamReader(context.Request.InputStream).ReadToEnd();
                    contentType = context.Request.ContentType;
                    // The 403 case drives Post through its WebException branch, which must still
                    // return the body.
                    context.Response.StatusCode = status;
                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                });

                string response;
                int code = new HttpClient().Post(url + "v1/upgrade_check", Body, out response);

                // This fails after 5 seconds instead of hanging if no request arrives. It also
                // ensures the server task has finished writing received and contentType before
                // they are compared.
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(5000)));
                Assert.Equal(status, code);
                Assert.Equal(reply, response);
                Assert.Equal(Body, received);
                Assert.Equal("application/json", contentType);
            }
        }

        [Fact]
        public void PostWithNoServerGivesZeroAndEmptyBody()
        {
            string response;
            // With nothing listening, the connection is refused, so the WebException carries no
            // response and Post's outer catch gives 0 and "".
            int code = new HttpClient().Post("http://127.0.0.1:" + FreePort() + "/v1/upgrade_check", Body, out response);

            Assert.Equal(0, code);
            Assert.Equal("", response);
        }
    }
}
