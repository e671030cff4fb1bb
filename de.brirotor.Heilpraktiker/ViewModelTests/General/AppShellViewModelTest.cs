/*
 * Builds an AppShellViewModel from the shared TestApp doubles, with a page factory made of nulls
 * and a new LabelFormatter, then starts initialization. The test asserts nothing: it passes as
 * long as construction and the synchronous start of Init throw nothing.
 */
using de.brirotor.Heilpraktiker;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.ViewModel;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using Microsoft.Maui.Controls;
using Moq;
using NUnit.Framework.Internal;
using System.Security.AccessControl;

namespace de.brirotor.Heilpraktiker.ViewModelTests.General
{
    public class AppShellViewModelTest
    {
        [Test]
        public void InitTest()
        {

            var viewModel = new AppShellViewModel(
                TestApp.DbAccessDouble.Object,
                TestApp.TutorialAccessDouble.Object,
                TestApp.SecurityDouble.Object,
                TestApp.LicenceAccessDouble.Object,
                TestApp.DispatcherAccessDouble.Object,
                new AppPageViewModelFactory(null, null, null, null, null, null, null, null),
                new LabelFormatter());

            // Execute does not await Init, so failures inside the dispatched body are not seen
            // here.
            viewModel.InitializedCommand.Execute(null);
        }
    }
}
