/*
 * Builds a MainPageViewModel with a fresh database mock and the shared security double. It presets
 * nine category counts to 100 and runs initialization again. The constructor has already started
 * Init once, so this test covers a second run over the same dictionary. Nothing is asserted.
 */
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.ViewModel;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using de.brirotor.HeilpraktikerTests.Heilpraktiker;
using Microsoft.Maui.Controls;
using Moq;
using NUnit.Framework.Internal;

namespace de.brirotor.Heilpraktiker.ViewModelTests.General
{
    public class MainPageViewModelTest
    {
        //repos
        private Mock<IDbAccess> dbAccessDouble;
        private Mock<LicenseService> licenceAccessDouble;

        [SetUp]
        public void Setup()
        {
            dbAccessDouble = new Mock<IDbAccess>();
            licenceAccessDouble = new Mock<LicenseService>();
        }


        [Test]
        public async Task InitTest()
        {
            var viewModel = new MainPageViewModel(
                dbAccessDouble.Object,
                TestApp.SecurityDouble.Object,
                new NavigationStackBuilder(TestApp.SecurityDouble.Object, new AppPageViewModelFactory(null!, null!, null!,null!, null!, null!, null!, null!)));

            // These presets can be overwritten by Init: a loose Moq mock answers an unconfigured
            // Task<int> call with 0 for each selectable reference.
            viewModel.CategoryQuestionCount["VITALFUNKTIONEN"] = 100;
            viewModel.CategoryQuestionCount["ORGANE"] = 100;
            viewModel.CategoryQuestionCount["ZAEHLFRAGEN"] = 100;
            viewModel.CategoryQuestionCount["RECHTSKUNDE_P1"] = 100;
            viewModel.CategoryQuestionCount["RECHTSKUNDE_P2"] = 100;
            viewModel.CategoryQuestionCount["ARZNEIMITTEL"] = 100;
            viewModel.CategoryQuestionCount["INFEKTK"] = 100;
            viewModel.CategoryQuestionCount["SONSTIGENSTOFFE"] = 100;
            viewModel.CategoryQuestionCount["UAW"] = 100;

            // Starts a second, unawaited Init; the first one began in the constructor.
            viewModel.InitializedCommand.Execute(null);
        }
    }
}
