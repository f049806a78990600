/*
 * Checks that a query string written into UriBuilder.Path reaches the server as a real query when
 * GenericRepository fetches it. A bare TCP listener serves as a one-shot HTTP server, records the
 * request line and answers "ok".
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CyreTo.Repository;
using Xunit;

namespace CyreTo.Tests
{
    public class GenericRepositoryTests
    {
        [Fact]
        public async Task QueryPutIntoUriBuilderPathReachesTheServerAsAQuery()
        {
            // Port 0 lets the system choose a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var builder = new UriBuilder("http://127.0.0.1:" + port + "/");
            builder.Path = "rest/V1/categories/list?searchCriteria[filterGroups][0][filters][0][value]=66,& searchCriteria[pageSize]=10";

            // The request is started before the connection is accepted, so the listener has a
            // client to accept.
            var call = new GenericRepository().GetAsyncReturnString(builder.ToString());
            string requestLine;
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                requestLine = new StreamReader(stream).ReadLine();
                // Content-Length 2 with Connection: close lets the client read "ok" and finish.
                var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                await stream.WriteAsync(answer, 0, answer.Length);
            }
            listener.Stop();

            Assert.Equal("ok", await call);
            // The question mark arrives unescaped as the query separator, and the space as %20.
            Assert.Equal("GET /rest/V1/categories/list?searchCriteria[filterGroups][0][filters][0][value]=66,&%20searchCriteria[pageSize]=10 HTTP/1.1", requestLine);
        }
    }
}
