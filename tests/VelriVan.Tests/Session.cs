using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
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
        public Records Records => server.Services.GetRequiredService<Records>();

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
            {
                Screen = Driver.Do(command);
                // A page's clock runs only while it is shown: the top page's and the page's under a modal.
                Assert.InRange(Driver.Timers, 0, 2);
            }
            return Screen;
        }

        /// <summary>Shows the screen again until it holds the text, for at most ten seconds.</summary>
        public string WaitFor(string text)
        {
            for (var clock = Stopwatch.StartNew(); !Screen.Contains(text) && clock.ElapsedMilliseconds < 10000; Thread.Sleep(100))
                Do("screen");
            return Screen;
        }

        /// <summary>From MainPage: Log In with the account given, by default one with every flag.</summary>
        public string LogIn(string user = "jdelacruz", string password = "Harbor#2026")
        {
            return Do("tap Log In", "type User Name = " + user, "type Password = " + password, "tap Ok");
        }

        public void Dispose()
        {
            Driver.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
