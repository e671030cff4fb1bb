/*
 * A messenger message whose value is a tracing Activity; the constructor only hands the activity
 * to ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.Heilpraktiker.Messages
{
    public class ActivityInstrumentedMessage : ValueChangedMessage<de.brirotor.Heilpraktiker.Shared.Models.Tracing.Activity>
    {
        public ActivityInstrumentedMessage(de.brirotor.Heilpraktiker.Shared.Models.Tracing.Activity value) : base(value)
        {
        }
    }
}
