// Stand-in for the terminal's MobilePortServices (both hosts' paths), on 127.0.0.1: its records
// come from data.json beside it, and what the calls change is kept for the server's life.
namespace MobilePortServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = PortServer.Build(args);
            app.Run();
        }
    }
}
