using Microsoft.AspNetCore.Builder;
using MobileApi;
using PhoneHost;

namespace AlleRix.Tests;

/// <summary>
/// A run of the app: the mobile API stand-in on a free loopback port and the phone started against
/// it. Runs share the process's app state, so they go one at a time.
/// </summary>
public sealed class Session : IDisposable
{
    public WebApplication Server { get; }
    public Phone Phone { get; private set; }
    public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "allerix-test-" + Guid.NewGuid().ToString("N"));

    public ServerState State => Server.State();

    public Session(int? accessTokenSeconds = null)
    {
        Server = MobileApiServer.StartAsync("http://127.0.0.1:0", null, accessTokenSeconds).GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("ALLERIX_API_URL", Server.Urls.First() + "/api");
        Phone = Phone.Start(DataFolder);
    }

    /// <summary>Closes the app and starts it again on the same phone.</summary>
    public void Restart()
    {
        Phone.Dispose();
        Phone = Phone.Start(DataFolder);
    }

    public void SignIn(string login = "demo", string password = "Demo@1234")
    {
        Phone.WaitFor("[page] LoginPage");
        Phone.Type("entryWebLogin", login);
        Phone.Type("entryPassword", password);
        Phone.Tap("btnAuthenticate");
    }

    public void Dispose()
    {
        Phone.Dispose();
        Server.StopAsync().GetAwaiter().GetResult();
        Directory.Delete(DataFolder, true);
    }
}

[CollectionDefinition("app", DisableParallelization = true)]
public class AppCollection
{
}
