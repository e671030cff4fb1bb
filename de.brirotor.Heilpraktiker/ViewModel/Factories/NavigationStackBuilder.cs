using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.View;

namespace de.brirotor.Heilpraktiker.ViewModel.Factories
{
    /// <summary>
    /// Puts the question bank's exam page for the chosen categories on the shell's stack and runs it.
    /// </summary>
    public class NavigationStackBuilder(Security security, AppPageViewModelFactory pageViewModelFactory)
    {
        public async Task PushHeilpraktikerExamPageAsync(params string[] leitungsreferenzen)
        {
            var viewModel = pageViewModelFactory.CreateHeilpraktikerExamPageViewModel();
            viewModel.LeitungsRefFilter.AddRange(leitungsreferenzen);
            await Shell.Current.Navigation.PushAsync(new HeilpraktikerExamPage(viewModel));
            await viewModel.RunAsyncCommand.ExecuteAsync(null);
        }
    }
}
