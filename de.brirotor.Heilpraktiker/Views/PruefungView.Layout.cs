namespace de.brirotor.Heilpraktiker.Views;

using de.brirotor.Heilpraktiker.Model;
using Microsoft.Maui.Controls.Shapes;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public partial class PruefungView : ContentPage
{
    #region Constructor

#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    /// <summary>
    /// Fields such as OuterStack and AntwortGrid are assigned inside InitializeComponent, not in
    /// the constructor body, so the nullable warning is suppressed here.
    /// </summary>
    public PruefungView()
    {
        InitializeComponent();
		HandlerChanged += (s, e) => { UpdatePruefenVisibility(); };

#if IOS || ANDROID
		// FAB erstellen
		fab = new FloatingActionButton(this)
		{
			Text = "✓ Prüfen",
			BackgroundColor = Colors.Blue,
			TextColor = Colors.White,
			IsVisible = false,  // Initial nicht sichtbar
			Margin = new Thickness(20)
		};

		// FAB zum Layout hinzufügen
		var mainGrid = (Grid)Content;
		mainGrid.Children.Add(fab);
#endif
    }
#pragma warning restore CS8618 // Non-nullable field must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

    #endregion Constructor

    #region Layout

    private void InitializeComponent()
    {
        // Page resources
        var boolNegationConverter = new BoolNegationConverter();

        var pruefungToVisibleConverter = new ObjectToObjectConverter
        {
            Map =
            {
                new MapItem { Source = Modus.Pruefung, Target = "true" },
                new MapItem { Source = Modus.Uebung, Target = "false" }
            }
        };

        var pruefungToHiddenConverter = new ObjectToObjectConverter
        {
            Map =
            {
                new MapItem { Source = Modus.Pruefung, Target = "false" },
                new MapItem { Source = Modus.Uebung, Target = "true" }
            }
        };

        var outerStackStyle = new Style(typeof(Grid))
        {
            Setters =
            {
                new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = new VisualStateGroupList
                    {
                        new VisualStateGroup
                        {
                            States =
                            {
                                new VisualState
                                {
                                    Name = "Portrait",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Portrait } },
                                    Setters =
                                    {
                                        new Setter { Property = Grid.RowDefinitionsProperty, Value = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto)) },
                                        new Setter { Property = Grid.ColumnDefinitionsProperty, Value = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star)) }
                                    }
                                },
                                new VisualState
                                {
                                    Name = "Landscape",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Landscape } },
                                    Setters =
                                    {
                                        new Setter { Property = Grid.RowDefinitionsProperty, Value = new RowDefinitionCollection(new RowDefinition(GridLength.Star)) },
                                        new Setter { Property = Grid.ColumnDefinitionsProperty, Value = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)) }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };

        var antwortListeScrollControlStyle = new Style(typeof(ScrollView))
        {
            Setters =
            {
                new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = new VisualStateGroupList
                    {
                        new VisualStateGroup
                        {
                            States =
                            {
                                new VisualState
                                {
                                    Name = "Portrait",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Portrait } },
                                    Setters = { new Setter { Property = Microsoft.Maui.Controls.View.MarginProperty, Value = new Thickness(0, 0) } }
                                },
                                new VisualState
                                {
                                    Name = "Landscape",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Landscape } },
                                    Setters = { new Setter { Property = Microsoft.Maui.Controls.View.MarginProperty, Value = new Thickness(0, 0) } }
                                }
                            }
                        }
                    }
                }
            }
        };

        var antwortGridStyle = new Style(typeof(Grid))
        {
            Setters =
            {
                new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = new VisualStateGroupList
                    {
                        new VisualStateGroup
                        {
                            States =
                            {
                                new VisualState
                                {
                                    Name = "Portrait",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Portrait } },
                                    Setters =
                                    {
                                        new Setter { Property = Grid.RowProperty, Value = 1 },
                                        new Setter { Property = Grid.ColumnProperty, Value = 0 }
                                    }
                                },
                                new VisualState
                                {
                                    Name = "Landscape",
                                    StateTriggers = { new OrientationStateTrigger { Orientation = DisplayOrientation.Landscape } },
                                    Setters =
                                    {
                                        new Setter { Property = Grid.RowProperty, Value = 0 },
                                        new Setter { Property = Grid.ColumnProperty, Value = 1 }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };

        Resources.Add("BoolNegationConverter", boolNegationConverter);
        Resources.Add("PruefungToVisibleConverter", pruefungToVisibleConverter);
        Resources.Add("PruefungToHiddenConverter", pruefungToHiddenConverter);
        Resources.Add("OuterStackStyle", outerStackStyle);
        Resources.Add("AntwortListeScrollControlStyle", antwortListeScrollControlStyle);
        Resources.Add("AntwortGridStyle", antwortGridStyle);

        // Page
        Root = this;
        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
        SetDynamicResource(StyleProperty, "PageStyle");
        SetBinding(TitleProperty, new Binding("PageTitel", BindingMode.OneWay));

        OuterStack = new Grid { Style = outerStackStyle };

        // Question and answer text
        FrageGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(FrageGrid, 0);
        Grid.SetColumn(FrageGrid, 0);

        var frageWebView = new Controls.WebView
        {
            Margin = new Thickness(8, 0, 8, 0),
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(frageWebView, 0);
        frageWebView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAntwortVisible", BindingMode.OneWay, boolNegationConverter));
        frageWebView.SetAppTheme(Controls.WebView.TextColorProperty, AppResource("AlwaysLightLabel"), AppResource("AlwaysLightLabelDark"));
        frageWebView.SetBinding(Controls.WebView.HtmlProperty, new Binding("AktuelleFrage.FrageText", BindingMode.OneWay));
        frageWebView.Behaviors.Add(new WebViewTransparentBehavior());
        FrageGrid.Children.Add(frageWebView);

        var antwortWebView = new Controls.WebView
        {
            Margin = new Thickness(8, 0, 8, 0),
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(antwortWebView, 0);
        antwortWebView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAntwortVisible", BindingMode.OneWay));
        antwortWebView.SetAppTheme(Controls.WebView.TextColorProperty, AppResource("AlwaysLightLabel"), AppResource("AlwaysLightLabelDark"));
        antwortWebView.SetBinding(Controls.WebView.HtmlProperty, new Binding("AktuelleFrage.AntwortText", BindingMode.OneWay));
        antwortWebView.Behaviors.Add(new WebViewTransparentBehavior());
        FrageGrid.Children.Add(antwortWebView);

        OuterStack.Children.Add(FrageGrid);

        // Answer area
        AntwortGrid = new Grid
        {
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.End,
            Style = antwortGridStyle,
            RowDefinitions =
            {
                new RowDefinition(new GridLength(0)),
                new RowDefinition(new GridLength(18)),
                new RowDefinition(new GridLength(18)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(8)),
                new RowDefinition(new GridLength(56))
            }
        };

        var transparentLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(transparentLabel, 1);
        AntwortGrid.Children.Add(transparentLabel);

        var hintergrundLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(hintergrundLabel, 2);
        hintergrundLabel.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        AntwortGrid.Children.Add(hintergrundLabel);

        AntwortButton = new Button
        {
            Margin = new Thickness(0, 0, 4, 0),
            Padding = new Thickness(8, 0, 8, 0),
            FontFamily = "Avenir",
            HeightRequest = 36,
            CornerRadius = 18,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            BorderWidth = 1
        };
        Grid.SetRow(AntwortButton, 1);
        Grid.SetRowSpan(AntwortButton, 2);
        AntwortButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Modus", BindingMode.OneWay, pruefungToHiddenConverter));
        AntwortButton.SetBinding(Button.TextProperty, new Binding("AntwortButtonText", BindingMode.OneWay));
        AntwortButton.SetBinding(Button.CommandProperty, new Binding("AntwortenCommand", BindingMode.OneWay));
        AntwortButton.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        AntwortButton.SetAppTheme(Button.BorderColorProperty, AppResource("SystemGray"), AppResource("SystemGrayDark"));
        AntwortButton.SetAppTheme(Button.TextColorProperty, AppResource("DarkLabel"), AppResource("DarkLabelDark"));
        AntwortGrid.Children.Add(AntwortButton);

        // Evaluates the exam once every question has a chosen answer; until then the help button
        // leads to the question list (see UpdatePruefenVisibility).
        CommitButton = new Button
        {
            Text = "✓ Prüfen",
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(8, 0, 8, 0),
            FontFamily = "Avenir",
            HeightRequest = 36,
            CornerRadius = 18,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            IsVisible = false
        };
        Grid.SetRow(CommitButton, 1);
        Grid.SetRowSpan(CommitButton, 2);
        CommitButton.SetBinding(Button.CommandProperty, new Binding("AuswertungCommand", BindingMode.OneWay));
        AntwortGrid.Children.Add(CommitButton);

        HelpButton = new Button
        {
            Text = "?",
            Margin = new Thickness(4, 0, 0, 0),
            FontFamily = "Avenir",
            HeightRequest = 36,
            WidthRequest = 36,
            CornerRadius = 18,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(HelpButton, 1);
        Grid.SetRowSpan(HelpButton, 2);
        HelpButton.SetBinding(Button.CommandProperty, new Binding("ShowFrageListe", BindingMode.OneWay));
        AntwortGrid.Children.Add(HelpButton);

        var zeitSymbolLabel = new Label
        {
            Text = "🕑",
            Margin = new Thickness(0, 0, 4, 0)
        };

        var zeitLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            FontFamily = "Avenir",
            BackgroundColor = Colors.Transparent
        };
        zeitLabel.SetBinding(Label.TextProperty, new Binding("AntwortButtonText", BindingMode.OneWay));
        zeitLabel.SetAppTheme(Label.TextColorProperty, AppResource("DarkLabel"), AppResource("DarkLabelDark"));

        var zeitStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };
        zeitStack.Children.Add(zeitSymbolLabel);
        zeitStack.Children.Add(zeitLabel);

        var zeitBorder = new Border
        {
            Margin = new Thickness(0, 0, 4, 0),
            Padding = new Thickness(4, 0, 4, 0),
            HeightRequest = 36,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(18) },
            Content = zeitStack
        };
        Grid.SetRow(zeitBorder, 1);
        Grid.SetRowSpan(zeitBorder, 2);
        zeitBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("Modus", BindingMode.OneWay, pruefungToVisibleConverter));
        zeitBorder.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        zeitBorder.SetAppTheme(Border.StrokeProperty, AppResource("SystemGray"), AppResource("SystemGrayDark"));
        AntwortGrid.Children.Add(zeitBorder);

        // Answer list
        AntwortListeScrollControl = new ScrollView
        {
            Margin = new Thickness(0, 0, 0, 0),
            Style = antwortListeScrollControlStyle
        };
        Grid.SetRow(AntwortListeScrollControl, 3);
        AntwortListeScrollControl.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));

        AntwortListeControl = new StackLayout
        {
            Spacing = 1,
            Margin = new Thickness(0, 0, 0, 0)
        };
        AntwortListeControl.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AktuelleFrage.Antworten", BindingMode.OneWay));
        AntwortListeControl.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("SystemGray"), AppResource("SystemGrayDark"));

        var antwortTemplate = new AntwortItemTemplate { root = this };
        BindableLayout.SetItemTemplate(AntwortListeControl, new DataTemplate(antwortTemplate.LoadDataTemplate));

        AntwortListeScrollControl.Content = AntwortListeControl;
        AntwortGrid.Children.Add(AntwortListeScrollControl);

        var abstandLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(abstandLabel, 4);
        abstandLabel.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        AntwortGrid.Children.Add(abstandLabel);

        // Navigation
        var navigationGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(navigationGrid, 5);
        navigationGrid.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));

        var zurueckButton = new Button
        {
            HorizontalOptions = LayoutOptions.Center,
            HeightRequest = 44,
            FontFamily = "Avenir-Roman",
            Text = "Zurück",
            CommandParameter = "<",
            FontSize = 16
        };
        Grid.SetColumn(zurueckButton, 0);
        zurueckButton.SetBinding(Button.CommandProperty, new Binding("ChangeFrageCommand", BindingMode.OneWay));
        zurueckButton.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        zurueckButton.SetAppTheme(Button.TextColorProperty, AppResource("AlwaysHintergrund"), AppResource("AlwaysHintergrundDark"));
        navigationGrid.Children.Add(zurueckButton);

        var frageNrButton = new Button
        {
            WidthRequest = 56,
            HeightRequest = 56,
            CornerRadius = 28,
            FontFamily = "Avenir-Book",
            FontSize = 10,
            Margin = new Thickness(0),
            Padding = new Thickness(-5),
            IsVisible = true
        };
        Grid.SetColumn(frageNrButton, 1);
        frageNrButton.SetBinding(Button.TextProperty, new Binding("FrageNrText", BindingMode.OneWay));
        frageNrButton.SetBinding(Button.CommandProperty, new Binding("ShowFrageListe", BindingMode.OneWay));
        frageNrButton.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("Hintergrund"), AppResource("HintergrundDark"));
        frageNrButton.SetAppTheme(Button.TextColorProperty, AppResource("AlwaysLightLabel"), AppResource("AlwaysLightLabelDark"));
        navigationGrid.Children.Add(frageNrButton);

        var weiterButton = new Button
        {
            HorizontalOptions = LayoutOptions.Center,
            HeightRequest = 44,
            FontFamily = "Avenir-Roman",
            Text = "Weiter",
            CommandParameter = ">",
            FontSize = 16
        };
        Grid.SetColumn(weiterButton, 2);
        weiterButton.SetBinding(Button.CommandProperty, new Binding("ChangeFrageCommand", BindingMode.OneWay));
        weiterButton.SetAppTheme(VisualElement.BackgroundColorProperty, AppResource("LightLabel"), AppResource("LightLabelDark"));
        weiterButton.SetAppTheme(Button.TextColorProperty, AppResource("AlwaysHintergrund"), AppResource("AlwaysHintergrundDark"));
        navigationGrid.Children.Add(weiterButton);

        AntwortGrid.Children.Add(navigationGrid);
        OuterStack.Children.Add(AntwortGrid);

        Content = OuterStack;
    }

    /// <summary>
    /// Throws if Application.Current is null or the key is missing, so the page must be built after
    /// app resources load.
    /// </summary>
    private static object AppResource(string key) => Application.Current!.Resources[key];

    #endregion Layout
}
