#pragma warning disable CS0105 // using directive for the same namespace used previously
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Threading.Tasks;
using global::Microsoft.Maui.Hosting;
using global::de.brirotor.Heilpraktiker.ViewModels;
using global::System.Diagnostics.CodeAnalysis;
#pragma warning restore CS0105 // using directive for the same namespace used previously



#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
namespace de.brirotor.Heilpraktiker.Views;
[XamlCompilation(XamlCompilationOptions.Compile)]
[XamlFilePath("Views/PruefungView.xaml")]
public partial class PruefungView : global::Microsoft.Maui.Controls.ContentPage
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
{
	private global::de.brirotor.Heilpraktiker.Views.PruefungView Root;
	private global::Microsoft.Maui.Controls.Grid OuterStack;
	private global::Microsoft.Maui.Controls.Grid FrageGrid;
	private global::Microsoft.Maui.Controls.Grid AntwortGrid;
	private global::Microsoft.Maui.Controls.Button AntwortButton;
	private global::Microsoft.Maui.Controls.Button CommitButton;
	private global::Microsoft.Maui.Controls.Button HelpButton;
	private global::Microsoft.Maui.Controls.ScrollView AntwortListeScrollControl;
	private global::Microsoft.Maui.Controls.StackLayout AntwortListeControl;
}
