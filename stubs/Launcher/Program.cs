// The start command: the mobile API stand-in on 127.0.0.1 and the app on this phone stand-in
// against it, until Ctrl-C.
using System.Runtime.InteropServices;
using MobileApi;
using PhoneHost;

await using var server = await MobileApiServer.StartAsync(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
Environment.SetEnvironmentVariable("ALLERIX_API_URL", server.Urls.First() + "/api");
using var phone = Phone.Start(Path.Combine(Path.GetTempPath(), "allerix-phone"));
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stop.TrySetResult(); });
await stop.Task;
