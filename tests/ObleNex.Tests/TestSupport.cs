using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AdServerStandIn;
using Xunit;

// The SDK keeps its controllers in static InstanceManager, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleNex.Tests
{
    internal static class TestSupport
    {
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static AdServer StartAdServer()
        {
            var server = new AdServer(FreePort(), Path.Combine(AppContext.BaseDirectory, "apps.json"));
            server.Start();
            return server;
        }

        internal static async Task WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "Timed out waiting");
                await Task.Delay(20);
            }
        }
    }
}
