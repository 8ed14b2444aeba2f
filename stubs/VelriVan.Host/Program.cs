// Stand-in for the phone platform (part of stubs/VelriVan.Host): starts the server stand-in and
// the app, then reads one command a line and prints the screen after each.
using MobilePortServices;

namespace VelriVan.Host
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var (server, address) = await PortServer.StartAsync(args);
            using var driver = new Driver(address);
            Console.WriteLine("VelriVan on the host stand-in; services at " + address);
            Console.WriteLine("commands: tap TEXT | type FIELD = TEXT | enter FIELD | toggle NAME | date NAME = yyyy-MM-dd | screen | quit");
            Console.WriteLine(driver.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(driver.Do(line));
                lock (driver.Errors)
                {
                    // What would stop the app on a phone: an exception left to the UI thread.
                    foreach (var error in driver.Errors)
                        Console.WriteLine("[error] " + error.Message);
                    driver.Errors.Clear();
                }
            }
            await server.StopAsync();
        }
    }
}
