// Stand-in for MAUI's platform (Android/iOS), which this machine lacks: it installs the platform
// services, gives App, Window and pages the handlers the platform would give them, opens the
// app's window and answers alerts through a callback. The start (stubs/Host) and the tests use it.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Heilpraktiker.Stubs;

public sealed class HostPlatform : IPlatformApplication
{
    public static RecordingLauncher Launcher { get; } = new();

    private static bool installed;

    /// <summary>
    /// Points the app's data (SQLite, preferences) at the folder and installs the platform
    /// services; the main thread is the one that enters UiLoop.Current.
    /// </summary>
    public static void Install(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
        if (installed) return;
        installed = true;
        DispatcherProvider.SetCurrent(UiLoop.Current);
        SetDefault(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(dataFolder, "preferences.json")));
        SetDefault(typeof(Connectivity), "SetCurrent", new OnlineConnectivity());
        SetDefault(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", Launcher);
        SetDefault(typeof(Email), "SetDefault", Launcher);
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [(Func<bool>)(() => UiLoop.Current.IsMainThread), (Action<Action>)(a => ((IDispatcher)UiLoop.Current).Dispatch(a))]);
    }

    private static void SetDefault(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);

    public IServiceProvider Services { get; }
    public IApplication Application { get; private set; } = null!;
    public Window Window { get; private set; } = null!;

    private HostPlatform(IServiceProvider services) => Services = services;

    /// <summary>
    /// Builds the app as the platform does, opens its window (OnStart runs) and realises the first
    /// page. Alerts are answered by <paramref name="alert"/>: the index of the chosen button, 0 = accept.
    /// </summary>
    public static HostPlatform Start(Func<MauiApp> createMauiApp, Func<AlertArguments, bool> alert)
    {
        var mauiApp = createMauiApp();
        var platform = new HostPlatform(new AlertServices(mauiApp.Services, alert));
        IPlatformApplication.Current = platform;
        var context = new MauiContext(platform.Services);
        var app = platform.Services.GetRequiredService<IApplication>();
        platform.Application = app;
        ((Element)app).Handler = new HostApplicationHandler(context);
        var window = (Window)app.CreateWindow(new ActivationState(context));
        platform.Window = window;
        window.Handler = new HostWindowHandler(context);
        PageHandlers.Watch(window);
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        if (window.Page is Shell shell)
            Show(shell.CurrentItem.CurrentItem);
        return platform;
    }

    /// <summary>Switches the shell to the section (a tab) and realises its page, as a tap on the tab does.</summary>
    public static void Show(ShellSection section)
    {
        ((ShellItem)section.Parent).CurrentItem = section;
        ((IShellContentController)section.CurrentItem).GetOrCreateContent();
    }

    /// <summary>The app's services, with the platform's answer to alerts added.</summary>
    private sealed class AlertServices(IServiceProvider inner, Func<AlertArguments, bool> alert) : IServiceProvider, IKeyedServiceProvider
    {
        private const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";

        private readonly Func<Page, AlertArguments, Task<bool>> answer = (page, args) =>
        {
            var result = alert(args);
            args.SetResult(result);
            return Task.FromResult(result);
        };

        public object? GetService(Type serviceType) => inner.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            AlertKey.Equals(serviceKey) ? answer : (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} / {serviceKey}");
    }

    private sealed class HostApplicationHandler : ApplicationHandler
    {
        public HostApplicationHandler(IMauiContext context) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new object();
    }

    private sealed class HostWindowHandler : WindowHandler
    {
        public HostWindowHandler(IMauiContext context) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>Gives every page that appears a do-nothing handler, so its alerts are shown.</summary>
    private static class PageHandlers
    {
        public static void Watch(Window window)
        {
            window.DescendantAdded += (_, e) => Give(e.Element, window);
            foreach (var element in ((IElementController)window).LogicalChildren) Give(element, window);
        }

        private static void Give(Element element, Window window)
        {
            if (element is Page { Handler: null } page)
                page.Handler = new PageHandler(window.Handler!.MauiContext!);
        }
    }

    private sealed class PageHandler : ViewHandler<IView, object>
    {
        public PageHandler(IMauiContext context) : base(new PropertyMapper<IView, PageHandler>()) => SetMauiContext(context);
        protected override object CreatePlatformView() => new object();
    }
}
