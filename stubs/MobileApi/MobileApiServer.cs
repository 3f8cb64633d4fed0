// Stands in for the utility's mobile API: builds and starts the server, from the command line or in-process.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MobileApi;

public static class MobileApiServer
{
    /// <summary>
    /// Starts a server on <paramref name="url"/> (e.g. http://127.0.0.1:0 for a free port; read app.Urls after)
    /// with its own fresh state from the seed. The access-token lifetime is the parameter, else the
    /// environment variable ALLERIX_API_TOKEN_SECONDS, else the seed's.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url, string? seedPath = null, int? accessTokenSeconds = null)
    {
        var app = Build(["--urls", url], seedPath, accessTokenSeconds, quiet: true);
        await app.StartAsync();
        return app;
    }

    /// <summary>What the server keeps and recorded during its run.</summary>
    public static ServerState State(this WebApplication app) => app.Services.GetRequiredService<ServerState>();

    public static void Main(string[] args) => Build(args, null, null, quiet: false).Run();

    static WebApplication Build(string[] args, string? seedPath, int? accessTokenSeconds, bool quiet)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (quiet)
        {
            // In-process the standard output is the app's screen: the server's own log goes to standard error.
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
        }
        seedPath ??= builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        var seconds = accessTokenSeconds
            ?? (int.TryParse(Environment.GetEnvironmentVariable("ALLERIX_API_TOKEN_SECONDS"), out var s) ? s : seed.AccessTokenSeconds);
        builder.Services.AddSingleton(new ServerState(seed, seconds));
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        });
        var app = builder.Build();
        Routes.Map(app);
        return app;
    }
}
