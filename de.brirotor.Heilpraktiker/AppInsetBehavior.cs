/*
 * Keeps a page's "SafeAreaInsets" resource equal to the iOS-specific safe area insets of that
 * page. The attached AttachBehavior property adds or removes the page's single AppInsetBehavior.
 * Once attached, the behavior writes the insets at once, and again whenever the page reports a
 * change of its SafeAreaInsets property.
 */
using PlatformPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace de.brirotor.Heilpraktiker;

/// <summary>
/// Set on every ContentPage by the app style: keeps the page's "SafeAreaInsets" resource, which the
/// page template uses as the content margin, at the safe area the platform reports for the page.
/// </summary>
public class AppInsetBehavior : Behavior<Page>
{
    public static readonly BindableProperty AttachBehaviorProperty =
        BindableProperty.CreateAttached("AttachBehavior", typeof(bool), typeof(AppInsetBehavior), false, propertyChanged: OnAttachBehaviorChanged);

    public static bool GetAttachBehavior(BindableObject view) => (bool)view.GetValue(AttachBehaviorProperty);

    public static void SetAttachBehavior(BindableObject view, bool value) => view.SetValue(AttachBehaviorProperty, value);

    private static void OnAttachBehaviorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Page page) return;
        // Only the first existing instance is looked at, so setting true again adds no second
        // behavior, and setting false removes that one.
        var behavior = page.Behaviors.OfType<AppInsetBehavior>().FirstOrDefault();
        if ((bool)newValue && behavior == null)
            page.Behaviors.Add(new AppInsetBehavior());
        else if (!(bool)newValue && behavior != null)
            page.Behaviors.Remove(behavior);
    }

    protected override void OnAttachedTo(Page page)
    {
        base.OnAttachedTo(page);
        page.PropertyChanged += Page_PropertyChanged;
        // Written immediately so the resource holds a value before the platform raises any change.
        UpdateInsets(page);
    }

    protected override void OnDetachingFrom(Page page)
    {
        page.PropertyChanged -= Page_PropertyChanged;
        base.OnDetachingFrom(page);
    }

    private static void Page_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any other property change on the page is ignored.
        if (e.PropertyName == PlatformPage.SafeAreaInsetsProperty.PropertyName)
            UpdateInsets((Page)sender!);
    }

    private static void UpdateInsets(Page page)
    {
        page.Resources["SafeAreaInsets"] = PlatformPage.GetSafeAreaInsets(page);
    }
}
