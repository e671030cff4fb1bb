// Stand-in for the CommunityToolkit.Maui package (not served here): only the members the app
// calls. A view and its view model are registered in the container and the view gets its Shell
// route, so Shell.GoToAsync resolves the page with its view model.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTransientWithShellRoute<TView, TViewModel>(this IServiceCollection services, string route)
        where TView : NavigableElement where TViewModel : class
    {
        services.AddTransient<TView>();
        services.AddTransient<TViewModel>();
        Routing.RegisterRoute(route, typeof(TView));
        return services;
    }

    public static IServiceCollection AddSingletonWithShellRoute<TView, TViewModel>(this IServiceCollection services, string route)
        where TView : NavigableElement where TViewModel : class
    {
        services.AddSingleton<TView>();
        services.AddSingleton<TViewModel>();
        Routing.RegisterRoute(route, typeof(TView));
        return services;
    }
}
