using de.brirotor.Heilpraktiker.Model;
using Heilpraktiker.Stubs;

namespace Heilpraktiker.Tests;

/// <summary>
/// Installs the platform stand-in once, with the app's data in a fresh temporary folder, and
/// points the app at the content-server stand-in on 127.0.0.1.
/// </summary>
[SetUpFixture]
public class TestPlatform
{
    public static ContentServer Server { get; private set; } = null!;

    [OneTimeSetUp]
    public void Start()
    {
        var folder = Path.Combine(Path.GetTempPath(), $"heilpraktiker-tests-{Environment.ProcessId}");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        HostPlatform.Install(folder);
        Server = ContentServer.Start();
        DataService.ProduktlisteUrl = Server.ProduktlisteUrl;
        DataService.WebServiceUrl = Server.WebServiceUrl;
    }

    [OneTimeTearDown]
    public void Stop() => Server.Dispose();
}
