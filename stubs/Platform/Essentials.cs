// Stand-in for MAUI's platform (Android/iOS), which this machine lacks: the platform services
// that Essentials reaches through (preferences, connectivity, launcher, e-mail).
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Heilpraktiker.Stubs;

/// <summary>Preferences kept in a JSON file of the app's data folder.</summary>
public sealed class FilePreferences(string file) : IPreferences
{
    private readonly Dictionary<string, JsonElement> values =
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))! : new();

    private static string Key(string key, string? sharedName) => sharedName == null ? key : $"{sharedName}/{key}";

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (values) return values.ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (values) { values.Remove(Key(key, sharedName)); Save(); }
    }

    public void Clear(string? sharedName = null)
    {
        lock (values)
        {
            foreach (var k in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                values.Remove(k);
            Save();
        }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (values) { values[Key(key, sharedName)] = JsonSerializer.SerializeToElement(value); Save(); }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (values)
            return values.TryGetValue(Key(key, sharedName), out var v) ? v.Deserialize<T>()! : defaultValue;
    }

    private void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));
}

/// <summary>This machine counts as online; the content server runs on it.</summary>
public sealed class OnlineConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

/// <summary>Opening a link or an e-mail hands it to the platform: here it is written out and kept.</summary>
public sealed class RecordingLauncher : ILauncher, IEmail
{
    public List<string> Opened { get; } = new();

    private Task<bool> Open(string what)
    {
        lock (Opened) Opened.Add(what);
        Console.WriteLine($"[Plattform öffnet: {what}]");
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());
    public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);
    public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());
    public bool IsComposeSupported => true;
    public Task ComposeAsync(EmailMessage? message) => Open("mailto:" + string.Join(",", message?.To ?? []));
}
