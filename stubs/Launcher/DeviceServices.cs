// Stand-in for the phone's own services behind MAUI Essentials (secure storage, preferences,
// device and app info, connectivity, browser, launcher, dialer), which MAUI's plain build leaves
// unimplemented. Storage is kept in files of the phone's data folder; what would open on the
// phone is written to the screen.
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Networking;

namespace PhoneHost;

/// <summary>A key-value store kept in one JSON file.</summary>
class FileStore
{
    readonly string _path;
    readonly Dictionary<string, string> _values;

    public FileStore(string path)
    {
        _path = path;
        _values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
    }

    public string Get(string key) { lock (_values) return _values.GetValueOrDefault(key); }

    public void Set(string key, string value)
    {
        lock (_values)
        {
            if (value == null) _values.Remove(key); else _values[key] = value;
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
        }
    }

    public void Clear(string prefix)
    {
        lock (_values)
        {
            foreach (var key in _values.Keys.Where(k => k.StartsWith(prefix)).ToList()) _values.Remove(key);
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
        }
    }
}

class PhoneSecureStorage(FileStore store) : ISecureStorage
{
    public Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));
    public Task SetAsync(string key, string value) { store.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) { var had = store.Get(key) != null; store.Set(key, null); return had; }
    public void RemoveAll() => store.Clear("");
}

class PhonePreferences(FileStore store) : IPreferences
{
    static string Key(string key, string sharedName) => $"{sharedName}:{key}";
    public bool ContainsKey(string key, string sharedName = null) => store.Get(Key(key, sharedName)) != null;
    public void Remove(string key, string sharedName = null) => store.Set(Key(key, sharedName), null);
    public void Clear(string sharedName = null) => store.Clear($"{sharedName}:");
    public void Set<T>(string key, T value, string sharedName = null) =>
        store.Set(Key(key, sharedName), value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        var text = store.Get(Key(key, sharedName));
        if (text == null) return defaultValue;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type == typeof(DateTime)) return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(DateTimeOffset)) return (T)(object)DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
        return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}

class PhoneDeviceInfo : IDeviceInfo
{
    /// <summary>
    /// These are fixed values, whereas MAUI reads the model, maker, name and version from the
    /// device.
    /// </summary>
    public string Model => "Pixel 8";
    public string Manufacturer => "Google";
    public string Name => "Phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>The installed app's version is the setting ALLERIX_APP_VERSION (1.0.0 by default).</summary>
class PhoneAppInfo : IAppInfo
{
    public string PackageName => "com.dalsavio.myaccount";
    public string Name => "AlleRix";
    /// <summary>
    /// MAUI reads the version from the installed package, whereas this stub reads it from the
    /// process environment each time it is asked.
    /// </summary>
    public string VersionString => Environment.GetEnvironmentVariable("ALLERIX_APP_VERSION") ?? "1.0.0";
    public Version Version => Version.Parse(VersionString);
    public string BuildString => "1";
    public void ShowSettingsUI() => Phone.Show("[settings] app settings");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>Online unless the setting ALLERIX_OFFLINE is "true".</summary>
class PhoneConnectivity : IConnectivity
{
    static bool Offline => string.Equals(Environment.GetEnvironmentVariable("ALLERIX_OFFLINE"), "true", StringComparison.OrdinalIgnoreCase);
    public NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => Offline ? [] : [ConnectionProfile.WiFi];
    /// <summary>
    /// Nothing ever raises this event, though MAUI raises it when the network changes, so a change
    /// in ALLERIX_OFFLINE is seen only when NetworkAccess is read again.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

class PhoneBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Phone.Show($"[browser] {uri}");
        return Task.FromResult(true);
    }
}

class PhoneLauncher : ILauncher
{
    /// <summary>
    /// This always answers true, whereas MAUI asks Android whether any installed app can handle the
    /// URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { Phone.Show($"[launcher] {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { Phone.Show($"[launcher] {request.File.FullPath}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

class PhoneDialer : IPhoneDialer
{
    public bool IsSupported => true;
    public void Open(string number) => Phone.Show($"[dialer] {number}");
}
