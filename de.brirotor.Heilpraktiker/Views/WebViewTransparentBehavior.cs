namespace de.brirotor.Heilpraktiker.Views;

/// <summary>
/// Lets the page's background show through the web view behind the HTML text.
/// </summary>
public class WebViewTransparentBehavior : Behavior<Microsoft.Maui.Controls.WebView>
{
    protected override void OnAttachedTo(Microsoft.Maui.Controls.WebView bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.BackgroundColor = Colors.Transparent;
    }
}
