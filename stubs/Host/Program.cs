// The start of the app on this machine, in place of MAUI's Android/iOS platform (a stand-in for
// screen and touch): it starts the content-server stand-in on 127.0.0.1, points the app at it,
// starts the app through MauiProgram.CreateMauiApp and then prints the current page's title and
// the texts of its tabs, toolbar items, labels, buttons and list rows, numbered. A number taps
// that element, "back" goes back, an empty line or the end of input ends it. A list with pull to
// refresh gets "[Aktualisieren]" (the pull), each link of a web view "Link: …" (its tap). An
// alert prints its text and choices and reads the answer. "--fresh" clears the app's data first.
using de.brirotor.Heilpraktiker;
using de.brirotor.Heilpraktiker.Model;
using Heilpraktiker.Stubs;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls.Internals;

var dataFolder = Path.Combine(Environment.CurrentDirectory, "appdata");
if (args.Contains("--fresh") && Directory.Exists(dataFolder))
    Directory.Delete(dataFolder, true);

HostPlatform.Install(dataFolder);
UiLoop.Current.Enter();
using var server = ContentServer.Start();
DataService.ProduktlisteUrl = server.ProduktlisteUrl;
DataService.WebServiceUrl = server.WebServiceUrl;

HostPlatform.Start(MauiProgram.CreateMauiApp, Screen.Alert);
UiLoop.Current.RunUntilIdle();

while (true)
{
    var elements = Screen.Print();
    Console.Write("> ");
    var line = Console.ReadLine()?.Trim();
    if (string.IsNullOrEmpty(line)) break;
    Console.WriteLine(line);
    if (line == "back")
        _ = Shell.Current.GoToAsync("..");
    else if (int.TryParse(line, out var nr) && nr >= 1 && nr <= elements.Count)
        elements[nr - 1].Tap();
    else
        Console.WriteLine("Eine Nummer, \"back\" oder eine leere Zeile.");
    UiLoop.Current.RunUntilIdle();
}

record Tappable(string Text, Action Tap);

static class Screen
{
    public static bool Alert(AlertArguments alert)
    {
        Console.WriteLine($"*** {alert.Title} {alert.Message}".Trim());
        var choices = new[] { alert.Accept, alert.Cancel }.Where(c => c != null).ToList();
        for (int i = 0; i < choices.Count; i++)
            Console.WriteLine($"  [{i + 1}] {choices[i]}");
        if (choices.Count < 2)
        {
            Console.Write("(Enter) ");
            Console.WriteLine(Console.ReadLine());
            return false;
        }
        Console.Write("> ");
        var answer = Console.ReadLine()?.Trim();
        Console.WriteLine(answer);
        return answer == "1";
    }

    public static List<Tappable> Print()
    {
        var shell = Shell.Current;
        var page = shell.CurrentPage;
        var elements = new List<Tappable>();
        Console.WriteLine();
        Console.WriteLine($"=== {page.Title} ===");
        foreach (var tab in shell.CurrentItem.Items)
            elements.Add(new($"Tab: {tab.Title}", () => HostPlatform.Show(tab)));
        foreach (var item in page.ToolbarItems)
            elements.Add(new($"[{item.Text}]", () => ((IMenuItemController)item).Activate()));
        Walk(page is ContentPage cp ? cp.Content : null, elements);
        for (int i = 0; i < elements.Count; i++)
            Console.WriteLine($"{i + 1,3}  {elements[i].Text}");
        return elements;
    }

    private static void Walk(IVisualTreeElement? element, List<Tappable> elements)
    {
        switch (element)
        {
            case null:
            case VisualElement { IsVisible: false }:
                return;
            case Button button:
                elements.Add(new($"[{button.Text}]{(button.IsEnabled ? "" : " (gesperrt)")}", () => ((IButtonController)button).SendClicked()));
                return;
            case Label label when !string.IsNullOrWhiteSpace(label.Text):
                elements.Add(new(label.Text, () => Tap(label)));
                return;
            case RadioButton radio:
                elements.Add(new(radio.IsChecked ? "(x)" : "( )", () => Tap(radio)));
                return;
            case de.brirotor.Heilpraktiker.Controls.WebView web when !string.IsNullOrWhiteSpace(web.Html):
                elements.Add(new(PlainText(web.Html), () => { }));
                foreach (Match link in Regex.Matches(web.Html, "<a [^>]*href=['\"]([^'\"]+)['\"][^>]*>(.*?)</a>"))
                    elements.Add(new($"Link: {PlainText(link.Groups[2].Value)} ({link.Groups[1].Value})",
                        () => ((IWebView)web).Navigating(WebNavigationEvent.NewPage, link.Groups[1].Value)));
                return;
            case ListView list:
                if (list.IsPullToRefreshEnabled)
                    elements.Add(new("[Aktualisieren]", () => ((IListViewController)list).SendRefreshing()));
                WalkList(list, elements);
                return;
        }
        foreach (var child in element.GetVisualChildren())
            Walk(child, elements);
    }

    private static void WalkList(ListView list, List<Tappable> elements)
    {
        var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<object>().ToList() : [list.ItemsSource];
        for (int g = 0; g < groups.Count; g++)
        {
            IReadOnlyList<Cell> cells = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                cells = (IReadOnlyList<Cell>)list.TemplatedItems.GetType()
                    .GetMethod("GetGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(list.TemplatedItems, [g])!;
                var header = list.GroupDisplayBinding is Binding b ? groups[g].GetType().GetProperty(b.Path)?.GetValue(groups[g]) : groups[g];
                elements.Add(new($"--- {header} ---", () => { }));
            }
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var row = new List<Tappable>();
                if (cell is ViewCell vc) Walk(vc.View, row);
                int group = g, inGroup = i;
                elements.Add(new($"Zeile: {string.Join(" | ", row.Select(r => r.Text))}", () => list.NotifyRowTapped(group, inGroup, cell)));
            }
        }
    }

    /// <summary>A tap reaches the gesture recognizers of the element or of its nearest parent that has them.</summary>
    private static void Tap(View view)
    {
        for (Microsoft.Maui.Controls.Element? e = view; e != null; e = e.Parent)
        {
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                foreach (var tap in taps)
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                        .Invoke(tap, [v, null]);
                return;
            }
        }
    }

    private static string PlainText(string html) =>
        System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Replace("<br/>", " / "), "<[^>]+>", ""));
}
