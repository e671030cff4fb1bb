/*
 * Renders bound HTML fragments inside a generated, styled page and sends link taps outside the
 * view. Setting Html or TextColor rebuilds the whole document in one shared HtmlWebViewSource,
 * adding a bundled font, the app's default font size and the text color, and turning off text
 * selection. Navigation to anything but file URLs is cancelled and passed to the mail composer or
 * the system launcher.
 */
using System;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace de.brirotor.Heilpraktiker.Controls;

public class WebView : Microsoft.Maui.Controls.WebView
{
    /// <summary>
    /// Both properties use the same callback, so a change to either one rebuilds the page from the
    /// current values of both.
    /// </summary>
    public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(WebView), null, BindingMode.OneWay, null, OnBindingChanged);

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Microsoft.Maui.Graphics.Color), typeof(WebView), null, BindingMode.OneWay, null, OnBindingChanged);

    public string Html
    {
        get => (string)GetValue(HtmlProperty);
        set => SetValue(HtmlProperty, value);
    }

    public Microsoft.Maui.Graphics.Color TextColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    private readonly Microsoft.Maui.Controls.WebView content = new()
    {
        BackgroundColor = Colors.Transparent
    };

    private readonly HtmlWebViewSource htmlWebViewSource = new();

    public WebView()
    {
        // The control keeps this one source object, and OnBindingChanged changes its Html instead
        // of assigning a new Source.
        Source = htmlWebViewSource;
        Navigating += OnNavigating;
    }

    private static void OnBindingChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not WebView webView) return;
        // Braces are doubled because they appear inside an interpolated string; on Android the
        // script block is left empty.
        webView.htmlWebViewSource.Html = $"<html><head><style>@font-face {{font-family: 'CustomFont'; src: url('{FontPath}') }} * {{ -webkit-user-select: none; color: {webView.TextColor?.ToHex()}; }} body {{ font-family: 'CustomFont';font-size: {FontSize}pt;}}</style><script>{(DeviceInfo.Platform == DevicePlatform.Android ? "" : "document.documentElement.style.webkitUserSelect='none';document.documentElement.style.webkitTouchCallout='none';")}</script></head><body><div id='main'>{webView.Html}</div></body></html>";
    }

    private static readonly ICommand HrefCommand = new Command(async href =>
    {
        if (href is string s) await Launcher.OpenAsync(s);
    });

    /// <summary>
    /// This is read once, when the type is first initialized, so a running application with a
    /// handler must already exist.
    /// </summary>
    private static readonly double FontSize = Application.Current!.Handler!.MauiContext!.Services.GetService<IFontManager>()!.DefaultFontSize;

    private static readonly string FontPath = "file:///android_asset/Fonts/notoSans_Regular.ttf";

    private async void OnNavigating(object s, WebNavigatingEventArgs e)
    {
        // file URLs are the page's own loads, so they continue inside the view.
        if (e.Url.StartsWith("file:")) return;
        if (e.Url.StartsWith("mailto:"))
        {
            e.Cancel = true;
            // The range [7..] removes the seven characters of "mailto:" and uses the rest as the
            // only recipient.
            await Email.Default.ComposeAsync(new EmailMessage
            {
                To = [e.Url[7..]]
            });
            return;
        }
        // Every other scheme, such as http, opens outside the app.
        e.Cancel = true;
        await Launcher.OpenAsync(e.Url);
    }
}
