/*
 * A routing effect that the framework resolves through its ID string to a registered platform
 * effect.
 */
namespace de.brirotor.Heilpraktiker.Views;

public class LabelSizeToFitEffect : RoutingEffect
{
    public LabelSizeToFitEffect() : base("BriroTor.LabelSizeToFitEffect")
    {
    }
}
