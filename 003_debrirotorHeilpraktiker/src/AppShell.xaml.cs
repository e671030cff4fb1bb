namespace de.brirotor.Heilpraktiker;

/// <summary>
/// The app's shell: the exam list.
/// </summary>
public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
