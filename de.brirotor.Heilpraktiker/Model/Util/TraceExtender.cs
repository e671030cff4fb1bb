using de.brirotor.Heilpraktiker.Messages;
using de.brirotor.Heilpraktiker.Shared.Models.Tracing;

namespace de.brirotor.Heilpraktiker.Model.Util
{
    /// <summary>
    /// Announces each traced step as an ActivityInstumentedMessage.
    /// </summary>
    public class TraceExtender(string source)
    {
        public void Trace(string name) => WeakReferenceMessenger.Default.Send(new ActivityInstumentedMessage(new Activity(source, name)));
    }
}
