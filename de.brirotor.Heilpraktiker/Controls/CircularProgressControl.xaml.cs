/*
 * Draws a two-slice pie chart inside a ring: one slice for Richtig, starting at the top, and one
 * for Falsch, continuing from where the first ends, both as shares of Total. A change to any of
 * the three bindable properties, or to the view's size, calls the shared static Update. Update
 * rebuilds the path geometry from the current Height and Width. It writes to elements named in the
 * XAML, so InitializeComponent must run first.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace de.brirotor.Heilpraktiker.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircularProgressControl : ContentView
{
    public static readonly BindableProperty RichtigProperty = BindableProperty.Create(nameof(Richtig), typeof(int), typeof(CircularProgressControl), 0, BindingMode.OneWay, propertyChanged: HandleChanged);

    public static readonly BindableProperty FalschProperty = BindableProperty.Create(nameof(Falsch), typeof(int), typeof(CircularProgressControl), 0, BindingMode.OneWay, propertyChanged: HandleChanged);

    public static readonly BindableProperty TotalProperty = BindableProperty.Create(nameof(Total), typeof(int), typeof(CircularProgressControl), 0, BindingMode.TwoWay, propertyChanged: HandleChanged);


    /// <summary>
    /// The cast yields null for any other bindable type, and Update then returns without doing
    /// anything.
    /// </summary>
    private static void HandleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Property changed, update the control
        Update(bindable as CircularProgressControl);
    }

    public int Richtig
    {
        get => (int)GetValue(RichtigProperty);
        set => SetValue(RichtigProperty, value);
    }

    public int Falsch
    {
        get => (int)GetValue(FalschProperty);
        set => SetValue(FalschProperty, value);
    }

    public int Total
    {
        get => (int)GetValue(TotalProperty);
        set => SetValue(TotalProperty, value);
    }

    public CircularProgressControl()
    {
        InitializeComponent();
    }

    private void ContentView_SizeChanged(object sender, EventArgs e)
    {
        Update(this);
    }

    private static void Update(CircularProgressControl c)
    {
        if (c == null)
        {
            return;
        }
        var R = c.Richtig;
        var F = c.Falsch;
        // The smaller side sets the diameter, so the chart stays round and fits in a non-square
        // view.
        var min = Math.Min(c.Height, c.Width);
        // The arc radius is reduced by the ring's stroke so the slices stay inside the ring.
        var radius = min / 2 - c.Border.StrokeThickness;
        c.MainGrid.WidthRequest = c.MainGrid.HeightRequest = min;

        // Update the geometry of the progress display
        c.RightFigure.StartPoint = new Point(min / 2, min / 2);
        ((LineSegment)c.RightFigure.Segments[0]).Point = new Point(min / 2, 2);
        ArcSegment arc = (ArcSegment)c.RightFigure.Segments[1];
        arc.Size = new Size(radius, radius);
        // The fraction becomes a clockwise angle from the top. For R=1 and Total=4 the angle is
        // -π/2, so the endpoint is at (min/2 + radius, min/2), a quarter turn from the top.
        double angle = -(R / (double)c.Total) * 2 * Math.PI;
        // Y is subtracted because screen Y grows downward, while the sine term assumes Y grows
        // upward.
        arc.Point = new Point(min / 2 + radius * Math.Cos(angle + Math.PI / 2), 
            min / 2 - radius * Math.Sin(angle + Math.PI / 2));
        // The large-arc flag is needed above half a circle, or the renderer takes the shorter arc
        // to the same endpoint.
        arc.IsLargeArc = (double)R / c.Total > 0.5;
        ((LineSegment)c.RightFigure.Segments[2]).Point = c.RightFigure.StartPoint;
        // With a zero count, the arc ends where the slice starts, so the path is hidden instead.
        c.RightPath.IsVisible = R > 0;

        // Update the geometry of the progress display
        c.FalseFigure.StartPoint = new Point(min / 2, min / 2);
        ((LineSegment)c.FalseFigure.Segments[0]).Point = arc.Point;
        // The Falsch slice starts at the Richtig arc's endpoint, so its end angle uses the running
        // sum R+F. For R=1, F=1 and Total=4, the angle is -π and the endpoint is (min/2, min/2 +
        // radius), at the bottom.
        arc = (ArcSegment)c.FalseFigure.Segments[1];
        arc.Size = new Size(radius, radius);
        angle = -((double)(R + F) / c.Total) * 2 * Math.PI;
        arc.Point = new Point(min / 2 + radius * Math.Cos(angle + Math.PI / 2), 
            min / 2 - radius * Math.Sin(angle + Math.PI / 2));
        // Only F counts here, because this arc spans just the Falsch share, not the sum.
        arc.IsLargeArc = (double)F / c.Total > 0.5;
        ((LineSegment)c.FalseFigure.Segments[2]).Point = c.FalseFigure.StartPoint;
        c.FalsePath.IsVisible = F > 0;
    }
}
