/*
 * Builds in code the row template for one answer of a question: a Grid holding a radio button, a
 * letter label and the answer text, whose BindingContext is one answer item with IsGewaehlt,
 * Nummer, Text and IsRichtig. Values of the question itself, such as AktuelleFrage.IsBeantwortet,
 * are reached through a relative binding to the nearest ancestor whose BindingContext is a
 * PruefungViewModel. Colours come from light and dark resource key pairs, looked up on this page
 * and then on the application and turned into bindings by ThemeBinding. CreateAntwortStyle adds
 * the triggers that recolour text once the question is answered.
 */
using System.Globalization;
using System.Reflection;
using de.brirotor.Heilpraktiker.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

#nullable disable
namespace de.brirotor.Heilpraktiker.Views;

public partial class PruefungView : ContentPage
{
  /// <summary>
  /// Indexed by the answer's Nummer, so only Nummer 0 through 4 get a letter.
  /// </summary>
  private static readonly string[] AntwortBuchstaben = { "A) ", "B) ", "C) ", "D) ", "E) " };

  /// <summary>
  /// Returns a new Grid on each call, so every answer row gets its own controls, name scope and
  /// gesture recognizers.
  /// </summary>
  private object LoadAntwortTemplate()
  {
    var grid = new Grid();
    // The name scope is attached to the grid before the letter label registers its name, so that
    // name is resolved within this row.
    var nameScope = new Microsoft.Maui.Controls.Internals.NameScope();
    Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(grid, nameScope);

    grid.Margin = new Thickness(0, 0, 0, 0);
    // Matches the answer label's minimum height, giving each row a tap area at least 44 high.
    grid.MinimumHeightRequest = 44;
    grid.SetBinding(VisualElement.BackgroundColorProperty, ThemeBinding(grid, VisualElement.BackgroundColorProperty, "LightLabel", "LightLabelDark"));

    var gridTap = new TapGestureRecognizer();
    gridTap.Tapped += AntwortRow_Tapped;
    grid.GestureRecognizers.Add(gridTap);

    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
    // The 35 and 21 columns hold the radio button and the letter, 56 units together, which the
    // answer label's left margin of 55 skips over.
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(21) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

    var radioButton = new RadioButton
    {
      VerticalOptions = LayoutOptions.Center,
      HorizontalOptions = LayoutOptions.Start,
      BackgroundColor = Colors.Transparent,
      Margin = new Thickness(2, 0, 0, 0)
    };
    Grid.SetColumn(radioButton, 0);
    // TwoWay, so checking the button writes IsGewaehlt back to the answer item, which the Falsch
    // trigger then reads.
    radioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsGewaehlt", BindingMode.TwoWay));
    radioButton.SetBinding(RadioButton.TextColorProperty, ThemeBinding(radioButton, RadioButton.TextColorProperty, "DarkLabel", "DarkLabelDark"));
    radioButton.Style = CreateAntwortStyle(typeof(RadioButton), RadioButton.TextColorProperty);

    var radioButtonTap = new TapGestureRecognizer();
    radioButtonTap.Tapped += RadioButton_Tapped;
    radioButton.GestureRecognizers.Add(radioButtonTap);
    radioButton.CheckedChanged += OnFrageAntwortChanged;
    // The radio button's own tap checks it; a scored question keeps its answers, as the
    // command's CanExecute says.
    radioButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("AktuelleFrage.IsBeantwortet", BindingMode.OneWay, new BoolNegationConverter(),
      source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof (PruefungViewModel))));

    radioButton.ControlTemplate = new ControlTemplate(LoadRadioButtonTemplate);
    grid.Children.Add(radioButton);

    var frageBuchstabeLabel = new Label
    {
      VerticalOptions = LayoutOptions.Center,
      HorizontalOptions = LayoutOptions.Start,
      Margin = new Thickness(0, 0, 0, 0),
      HorizontalTextAlignment = TextAlignment.Start,
      FontAttributes = FontAttributes.Bold,
      BackgroundColor = Colors.Transparent,
      VerticalTextAlignment = TextAlignment.Center,
      FontFamily = "AvenirLTStd-Medium"
    };
    ((Microsoft.Maui.Controls.Internals.INameScope) nameScope).RegisterName("frageBuchstabeLabel", frageBuchstabeLabel);
    if (frageBuchstabeLabel.StyleId == null)
      frageBuchstabeLabel.StyleId = "frageBuchstabeLabel";
    frageBuchstabeLabel.SetBinding(Label.TextColorProperty, ThemeBinding(frageBuchstabeLabel, Label.TextColorProperty, "DarkLabel", "DarkLabelDark"));
    Grid.SetColumn(frageBuchstabeLabel, 1);

    // Adds one DataTrigger per letter: Nummer 2 matches the string "2" and sets Text to "C) "; a
    // Nummer outside 0 to 4 matches none and the label stays without text.
    for (int nummer = 0; nummer < AntwortBuchstaben.Length; nummer++)
    {
      var buchstabeTrigger = new DataTrigger(typeof (Label))
      {
        Binding = new Binding("Nummer", BindingMode.OneWay),
        Value = nummer.ToString(CultureInfo.InvariantCulture)
      };
      buchstabeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AntwortBuchstaben[nummer] });
      frageBuchstabeLabel.Triggers.Add(buchstabeTrigger);
    }

    // The style's colour triggers sit apart from the letter triggers above, so the letter text and
    // its colour change independently.
    frageBuchstabeLabel.Style = CreateAntwortStyle(typeof(Label), Label.TextColorProperty);
    grid.Children.Add(frageBuchstabeLabel);

    var antwortLabel = new Label
    {
      FontFamily = "AvenirLTStd-Book",
      MinimumHeightRequest = 44,
      FontSize = 15,
      Margin = new Thickness(55, 0, 0, 0),
      LineBreakMode = LineBreakMode.WordWrap,
      BackgroundColor = Colors.Transparent,
      VerticalTextAlignment = TextAlignment.Center,
      MaxLines = -1
    };
    antwortLabel.SetBinding(Label.TextColorProperty, ThemeBinding(antwortLabel, Label.TextColorProperty, "DarkLabel", "DarkLabelDark"));
    // Spans all three columns so wrapped text uses the full row width, while the 55 margin keeps
    // it clear of the radio button and letter.
    Grid.SetColumn(antwortLabel, 0);
    Grid.SetColumnSpan(antwortLabel, 3);
    antwortLabel.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay));
    antwortLabel.Style = CreateAntwortStyle(typeof(Label), Label.TextColorProperty);
    grid.Children.Add(antwortLabel);

    return grid;
  }

  /// <summary>
  /// Before the question is answered neither trigger applies. Afterwards a correct answer turns
  /// Richtig whether chosen or not, and a wrong one turns Falsch only if chosen: a chosen wrong B
  /// gets Falsch, an unchosen wrong C keeps its normal colour.
  /// </summary>
  private Style CreateAntwortStyle(Type targetType, BindableProperty textColorProperty)
  {
    var style = new Style(targetType);

    var richtigTrigger = new MultiTrigger(targetType);
    richtigTrigger.Conditions.Add(new BindingCondition { Binding = IsBeantwortetBinding(), Value = "True" });
    richtigTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsRichtig", BindingMode.OneWay), Value = "True" });
    richtigTrigger.Setters.Add(CreateThemeSetter(textColorProperty, "Richtig", "RichtigDark"));
    style.Triggers.Add(richtigTrigger);

    var falschTrigger = new MultiTrigger(targetType);
    falschTrigger.Conditions.Add(new BindingCondition { Binding = IsBeantwortetBinding(), Value = "True" });
    falschTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsRichtig", BindingMode.OneWay), Value = "False" });
    falschTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsGewaehlt", BindingMode.OneWay), Value = "True" });
    falschTrigger.Setters.Add(CreateThemeSetter(textColorProperty, "Falsch", "FalschDark"));
    style.Triggers.Add(falschTrigger);

    return style;
  }

  /// <summary>
  /// Binds to the view model found up the tree, because the row's own BindingContext is the answer
  /// item, not the question.
  /// </summary>
  private static Binding IsBeantwortetBinding()
  {
    return new Binding(
      "AktuelleFrage.IsBeantwortet",
      BindingMode.OneWay,
      source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof (PruefungViewModel)));
  }

  private Setter CreateThemeSetter(BindableProperty property, string lightKey, string darkKey)
  {
    var setter = new Setter { Property = property };
    // The setter's Value is a Binding, so the trigger applies the theme colour as a binding on the
    // target property rather than as a fixed value.
    setter.Value = ThemeBinding(setter, typeof (Setter).GetRuntimeProperty("Value"), lightKey, darkKey);
    return setter;
  }

  /// <summary>
  /// The theme is read once when the binding is made, so a row keeps the colour of the theme that
  /// was current at that moment.
  /// </summary>
  private BindingBase ThemeBinding(object target, object targetProperty, string lightKey, string darkKey)
  {
    // A key found in neither resource dictionary leaves that side null, and the binding then
    // yields null for the colour.
    var extension = new AppThemeBindingExtension
    {
      Light = GetResource(lightKey),
      Dark = GetResource(darkKey)
    };
    // Outside XAML the extension's ProvideValue leaves Light and Dark unset (it needs XAML's
    // converter service besides the IProvideValueTarget of ThemeTarget), so the colour of the
    // current theme is bound instead.
    return new Binding(".", source: Application.Current?.RequestedTheme == AppTheme.Dark ? extension.Dark : extension.Light);
  }

  /// <summary>
  /// Page resources win over application resources for the same key; a missing key, or no current
  /// Application, returns null.
  /// </summary>
  private object GetResource(string key)
  {
    if (Resources.TryGetValue(key, out object value))
      return value;
    if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
      return value;
    return null;
  }

  /// <summary>
  /// Hands itself out as the IProvideValueTarget for a markup extension's ProvideValue, carrying
  /// the target object and property; any other service request gets null.
  /// </summary>
  private sealed class ThemeTarget : IServiceProvider, IProvideValueTarget
  {
    public ThemeTarget(object targetObject, object targetProperty)
    {
      TargetObject = targetObject;
      TargetProperty = targetProperty;
    }

    public object TargetObject { get; }

    public object TargetProperty { get; }

    public object GetService(Type serviceType) => serviceType == typeof (IProvideValueTarget) ? this : null;
  }
}
