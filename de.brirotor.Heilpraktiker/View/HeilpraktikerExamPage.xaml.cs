using System;
using de.brirotor.Heilpraktiker.ViewModel;
using Microsoft.Maui.Graphics;

namespace de.brirotor.Heilpraktiker.View;

public partial class HeilpraktikerExamPage : ContentPage
{

	public HeilpraktikerExamPage(HeilpraktikerExamPageViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;

        #if IOS
        this.Loaded += (object? sender, EventArgs e) => { WidthRequest = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width; };
        #endif
        viewModel.StatisticView = StatisticView;
        viewModel.StatisticViewAndroid = StatisticViewAndroid;
        viewModel.AnswerSelectionGrid = AnswerSelectionGrid;
    }

    public void DragStarting(object sender, DragStartingEventArgs e)
    {
        ((VisualElement)sender).IsEnabled = false;
    }

    public void DropCompleted(object sender, DropCompletedEventArgs e)
    {
        ((VisualElement)sender).IsEnabled = true;
    }

    public void DragDrop(object sender, EventArgs e)
    {
        var toggleButton = (Button)sender;


        toggleButton.IsEnabled = false;

    }
}
