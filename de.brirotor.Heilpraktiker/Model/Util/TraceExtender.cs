using de.brirotor.Heilpraktiker.Messages;
using de.brirotor.Heilpraktiker.Shared.Models.Tracing;

namespace de.brirotor.Heilpraktiker.Model.Util
{
    /// <summary>
    /// Announces each traced step as an ActivityInstrumentedMessage.
    /// </summary>
    public class TraceExtender(string source)
    {
        public void Trace(string name) => WeakReferenceMessenger.Default.Send(new ActivityInstrumentedMessage(new Activity(source, name)));
    }
}
