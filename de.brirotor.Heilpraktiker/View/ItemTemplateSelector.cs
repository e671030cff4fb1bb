using de.brirotor.Heilpraktiker.ViewModel;

namespace de.brirotor.Heilpraktiker.View
{
    /// <summary>
    /// Picks the container's "RightAnswerTemplate" for the shown question's right answer and its
    /// "WrongAnswerTemplate" for the others.
    /// </summary>
    public class ItemTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
            (DataTemplate)((VisualElement)container).Resources[
                Equals(item, ((ExamPageViewModel)container.BindingContext).ShownQuestion?.RightAnswerText) ? "RightAnswerTemplate" : "WrongAnswerTemplate"];
    }
}
