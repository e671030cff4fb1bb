using de.brirotor.Heilpraktiker.ViewModel;

namespace de.brirotor.Heilpraktiker;

/// <summary>
/// The app's shell: the exam list and the question bank side by side; its binding context is the
/// shell's view model from the app's services.
/// </summary>
public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        BindingContext = IPlatformApplication.Current?.Services.GetService<AppShellViewModel>();
        (BindingContext as AppShellViewModel)?.InitializedCommand.Execute(null);
    }
}
