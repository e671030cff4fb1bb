/*
 * Configures and builds the MAUI app. It marks the runtime as MAUI, maps font aliases, and
 * registers views, view models, data access, licensing and formatting services in the dependency
 * container. It then builds the app and starts the exam list update before returning it.
 */
using CommunityToolkit.Maui;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.ViewModels;
using de.brirotor.Heilpraktiker.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Extensions.DependencyInjection;

namespace de.brirotor.Heilpraktiker;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		// Set before the builder is created, so the system type is already in place when any
		// service registered below is constructed.
		Common.SystemConfiguration.CurrentSystemType = Common.SystemType.MAUI;

		var builder = MauiApp.CreateBuilder()
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureLifecycleEvents(appLifecycle =>
			{
			})
			.ConfigureFonts(fonts =>
			{
				// Each Avenir family name is an alias for the Noto Sans regular file, so styles
				// naming these fonts render with Noto Sans; only Avenir-Heavy maps to the bold
				// file.
				fonts.AddFont("notoSans_Regular.ttf", "Avenir");
				fonts.AddFont("notoSans_Regular.ttf", "AvenirLTStd-Book");
				fonts.AddFont("notoSans_Regular.ttf", "AvenirLTStd-Medium");
				fonts.AddFont("notoSans_Regular.ttf", "Avenir-Book");
				fonts.AddFont("notoSans_Regular.ttf", "Avenir-Roman");
				fonts.AddFont("notoSans_Regular.ttf", "Avenir-Medium");
				fonts.AddFont("notoSans_Bold.ttf", "Avenir-Heavy");				
			});
			
		builder.Services.AddHttpClient();

		builder.Services.AddSingleton<PruefungsListeViewModel>();
		builder.Services.AddSingleton<SettingsViewModel>();

		// The same view and view model pair is registered under several routes so they resolve
		// from both the exam and the evaluation paths. Transient means each navigation gets a
		// fresh instance.
		builder.Services.AddTransientWithShellRoute<PruefungView, PruefungViewModel>("pruefung");
		builder.Services.AddTransientWithShellRoute<PruefungView, PruefungViewModel>("auswertung/pruefung");
		builder.Services.AddTransientWithShellRoute<AuswertungView, AuswertungViewModel>("auswertung");
		builder.Services.AddTransientWithShellRoute<FrageListeView, FrageListeViewModel>("pruefung/frageListe");
		builder.Services.AddTransientWithShellRoute<FrageListeView, FrageListeViewModel>("auswertung/pruefung/frageListe");
		builder.Services.AddSingletonWithShellRoute<SettingsView, SettingsViewModel>("settings");
		// Registers the existing static instances, so resolving DataService or AppStoreService
		// returns the same object as the static Instance property.
		builder.Services.AddSingleton(DataService.Instance);
		builder.Services.AddSingleton(AppStoreService.Instance);
		builder.Services.AddSingleton<PruefungsListeView>();

		// The question bank's part.
		builder.Services.AddSingleton(_ => new Model.AccessLayer.CommandBased.HeilpraktikerAccess(new Model.Util.TraceExtender("Heilpraktiker"), new Model.Data.Connection()));
		// Both interfaces forward to the one HeilpraktikerAccess singleton, so they share a single
		// connection and trace object.
		builder.Services.AddSingleton<Model.AccessLayer.IDbAccess>(sp => sp.GetRequiredService<Model.AccessLayer.CommandBased.HeilpraktikerAccess>());
		builder.Services.AddSingleton<Model.AccessLayer.ITutorialAccess>(sp => sp.GetRequiredService<Model.AccessLayer.CommandBased.HeilpraktikerAccess>());
		builder.Services.AddSingleton<Model.Licensing.Security>();
		builder.Services.AddSingleton<Model.Licensing.LicenseService>();
		builder.Services.AddSingleton<Model.Formatters.OverlayString.LabelFormatter>();
		builder.Services.AddSingleton<Model.Formatters.OverlayString.InAppPurchaseFormatter>();
		builder.Services.AddTransient<Collections.WrongQuestionCollections>();
		builder.Services.AddSingleton<ViewModel.Factories.AppPageViewModelFactory>();
		builder.Services.AddSingleton<ViewModel.Factories.NavigationStackBuilder>();
		// The shell view model is built once, on first resolve, by the factory, using the
		// dispatcher from the container.
		builder.Services.AddSingleton(sp => sp.GetRequiredService<ViewModel.Factories.AppPageViewModelFactory>().CreateAppShellViewModel(sp.GetRequiredService<Microsoft.Maui.Dispatching.IDispatcher>()));
		builder.Services.AddSingleton<ViewModel.MainPageViewModel>();
		builder.Services.AddTransient<View.MainPage>();

		var app = builder.Build();

		// Runs synchronously after the container is built and before the app is returned, so the
		// exam list refresh starts before any page is shown. GetService returns null if
		// DataService is not registered above.
		app.Services.GetService<DataService>().UpdatePruefungen();

		return app;
	}
}
