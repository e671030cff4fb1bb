/*
 * Builds a radio-button control template in code. A padded border takes its colors, margin,
 * opacity, rotation and scale from the templated parent. It holds a grid with an outer ring, an
 * inner dot and a content presenter. The border carries a name scope, so visual-state setters can
 * find the dot by name and switch its opacity between the Checked and Unchecked states. Ring and
 * dot brushes come from a converter that is looked up in the page's resources, then in the
 * application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;

namespace de.brirotor.Heilpraktiker.Views;

public partial class PruefungView : ContentPage
{
    /// <summary>
    /// Each call builds and returns a new tree, so no elements are shared between uses.
    /// </summary>
    private object LoadRadioButtonTemplate()
    {
        var border = new Border();
        var nameScope = new NameScope();
        // The scope sits on the root so that setters whose TargetName is "CheckedIndicator" can
        // resolve against the names registered below.
        NameScope.SetNameScope(border, nameScope);

        var grid = new Grid();
        var circle = new Ellipse();
        ((INameScope)nameScope).RegisterName("Button", circle);
        var checkedIndicator = new Ellipse();
        ((INameScope)nameScope).RegisterName("CheckedIndicator", checkedIndicator);
        var contentPresenter = new ContentPresenter();

        border.Padding = new Thickness(6d);
        // These TemplatedParent bindings resolve only once the tree is applied as a template to a
        // control.
        border.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: RelativeBindingSource.TemplatedParent));
        border.SetBinding(Border.StrokeProperty, new Binding("BorderColor", source: RelativeBindingSource.TemplatedParent));
        border.HorizontalOptions = LayoutOptions.Start;
        border.SetBinding(Microsoft.Maui.Controls.View.MarginProperty, new Binding("Margin", source: RelativeBindingSource.TemplatedParent));
        border.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity", source: RelativeBindingSource.TemplatedParent));
        border.SetBinding(VisualElement.RotationProperty, new Binding("Rotation", source: RelativeBindingSource.TemplatedParent));
        border.SetBinding(VisualElement.ScaleProperty, new Binding("Scale", source: RelativeBindingSource.TemplatedParent));

        // Normal and Disabled have no setters, so entering them leaves the appearance unchanged.
        var commonStates = new VisualStateGroup { Name = "Common" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });

        var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
        var checkedState = new VisualState { Name = "Checked" };
        // Checked shows the dot at full opacity and Unchecked hides it; the ring stays visible in
        // both.
        checkedState.Setters.Add(new Setter
        {
            TargetName = "CheckedIndicator",
            Property = VisualElement.OpacityProperty,
            Value = 1d
        });
        checkedStates.States.Add(checkedState);
        var uncheckedState = new VisualState { Name = "Unchecked" };
        uncheckedState.Setters.Add(new Setter
        {
            TargetName = "CheckedIndicator",
            Property = VisualElement.OpacityProperty,
            Value = 0d
        });
        checkedStates.States.Add(uncheckedState);

        VisualStateManager.SetVisualStateGroups(border, new VisualStateGroupList { commonStates, checkedStates });

        // Column 0 sizes to the 21-unit ring and column 1 takes the remaining width for the
        // content.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // A missing key, or a resource that is not an IValueConverter, gives null, and the
        // bindings below then run without a converter.
        var colorToBrushConverter = FindResource("ColorToBrushConverter") as IValueConverter;

        circle.SetBinding(Shape.StrokeProperty, new Binding("TextColor", converter: colorToBrushConverter, source: RelativeBindingSource.TemplatedParent));
        circle.WidthRequest = 21d;
        circle.HeightRequest = 21d;
        circle.Aspect = Stretch.Uniform;
        circle.HorizontalOptions = LayoutOptions.Center;
        circle.VerticalOptions = LayoutOptions.Center;
        // Taps pass through the ring to the control underneath.
        circle.InputTransparent = true;
        circle.StrokeThickness = 2d;
        grid.Children.Add(circle);

        checkedIndicator.SetBinding(Shape.FillProperty, new Binding("TextColor", converter: colorToBrushConverter, source: RelativeBindingSource.TemplatedParent));
        checkedIndicator.SetBinding(Shape.StrokeProperty, new Binding("TextColor", converter: colorToBrushConverter, source: RelativeBindingSource.TemplatedParent));
        // The dot also sits in column 0 and is centered, so it leaves a (21 − 11) / 2 = 5-unit gap
        // inside the ring on each side.
        checkedIndicator.WidthRequest = 11d;
        checkedIndicator.HeightRequest = 11d;
        checkedIndicator.Aspect = Stretch.Uniform;
        checkedIndicator.HorizontalOptions = LayoutOptions.Center;
        checkedIndicator.VerticalOptions = LayoutOptions.Center;
        checkedIndicator.InputTransparent = true;
        // The dot starts hidden until the Checked state sets it to 1.
        checkedIndicator.Opacity = 0d;
        grid.Children.Add(checkedIndicator);

        Grid.SetColumn(contentPresenter, 1);
        grid.Children.Add(contentPresenter);

        border.Content = grid;
        return border;
    }

    /// <summary>
    /// Looks in the page's resources first and the application's second; it returns null if neither
    /// has the key or there is no current application.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
