/*
 * A WebView with a bindable Html string and one stored string callback. InvokeAction forwards data
 * to the callback set by RegisterAction, until Cleanup clears it.
 */
using System;
using Microsoft.Maui.Controls;

namespace de.brirotor.Heilpraktiker.Views;

public class HybridWebView : WebView
{
    public static readonly BindableProperty HtmlProperty =
        BindableProperty.Create(
            propertyName: nameof(Html),
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string));

    public string? Html
    {
        get => (string?)GetValue(HtmlProperty);
        set => SetValue(HtmlProperty, value);
    }

    /// <summary>
    /// Only one callback is held, so registering again replaces the earlier one.
    /// </summary>
    private Action<string>? action;

    public void RegisterAction(Action<string> callback)
    {
        action = callback;
    }

    public void Cleanup()
    {
        action = null;
    }

    public void InvokeAction(string data)
    {
        // Does nothing when no callback is registered or the data is null.
        if (action == null || data == null)
        {
            return;
        }
        action.Invoke(data);
    }
}
