using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AdServerStandIn;
using Xunit;

// The SDK keeps its controllers in static InstanceManager, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleNex.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// CsWinRT makes its module object on the first Windows Runtime call. Here, with no COM, the
        /// constructor throws, and the finalizer of the half-made object throws again on the
        /// finalizer thread, which ends the test host. An instance made without its constructor and
        /// with no finalizer takes its place, so each Windows Runtime call still fails and is logged.
        /// </summary>
        [ModuleInitializer]
        internal static void KeepTheWindowsRuntimeModuleFromEndingTheTestHost()
        {
            Type moduleType = typeof(WinRT.IObjectReference).Assembly.GetType("WinRT.WinRTModule");
            object module = RuntimeHelpers.GetUninitializedObject(moduleType);
            GC.SuppressFinalize(module);
            moduleType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, module);
        }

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
