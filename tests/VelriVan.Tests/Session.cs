using Microsoft.AspNetCore.Builder;
using MobilePortServices;
using VelriVan.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelriVan.Tests
{
    /// <summary>
    /// A fresh server stand-in on 127.0.0.1 and a fresh app on the host's driver, from MainPage.
    /// </summary>
    public sealed class Session : IDisposable
    {
        readonly WebApplication server;
        public Driver Driver { get; }
        public string Screen { get; private set; }

        public Session()
        {
            (server, var address) = PortServer.StartAsync().GetAwaiter().GetResult();
            Driver = new Driver(address);
            Screen = Driver.Screen();
        }

        /// <summary>Runs each command in turn and returns the screen after the last.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Driver.Do(command);
            return Screen;
        }

        public void Dispose()
        {
            Driver.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
