/*
 * A list cell that exposes Name, Preis and ClickedCommand as bindable properties so that item
 * templates can bind them. Each CLR property only forwards to SetValue or GetValue on its static
 * descriptor.
 */
namespace de.brirotor.Heilpraktiker.Views;

public class PruefungsListeViewCell : ViewCell
{
    /// <summary>
    /// Defaults to an empty string and binds two-way, so a value set on the cell flows back to the
    /// source.
    /// </summary>
    public static readonly BindableProperty NameProperty =
        BindableProperty.Create(nameof(Name), returnType: typeof(String), typeof(PruefungsListeViewCell),
            String.Empty, BindingMode.TwoWay);

    public static readonly BindableProperty PreisProperty =
        BindableProperty.Create(nameof(Preis), returnType: typeof(String), typeof(PruefungsListeViewCell),
            String.Empty, BindingMode.TwoWay);

    /// <summary>
    /// Defaults to null, so a cell without a bound command holds none.
    /// </summary>
    public static readonly BindableProperty ClickedCommandProperty =
        BindableProperty.Create(nameof(ClickedCommand), returnType: typeof(System.Windows.Input.ICommand),
            typeof(PruefungsListeViewCell),
            null, BindingMode.TwoWay);

    public String Name
    {
        set => SetValue(NameProperty, value);
        get => (String)GetValue(NameProperty);
    }

    public String Preis
    {
        set => SetValue(PreisProperty, value);
        get => (String)GetValue(PreisProperty);
    }

    public System.Windows.Input.ICommand ClickedCommand
    {
        set => SetValue(ClickedCommandProperty, value);
        get => (System.Windows.Input.ICommand)GetValue(ClickedCommandProperty);
    }
}
