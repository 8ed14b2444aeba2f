using System.Text.Json;

namespace MobilePortServices
{
    public static class PortServer
    {
        /// <summary>Builds the server; the address comes from --urls, else 127.0.0.1 on a free port.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            var records = JsonSerializer.Deserialize<Records>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), Services.Json);
            builder.Services.AddSingleton(records);
            var app = builder.Build();
            new Services(records).Map(app);
            return app;
        }

        /// <summary>Starts a server and returns it with its address.</summary>
        public static async Task<(WebApplication app, string address)> StartAsync(params string[] args)
        {
            var app = Build(args);
            await app.StartAsync();
            return (app, app.Urls.First());
        }
    }
}
