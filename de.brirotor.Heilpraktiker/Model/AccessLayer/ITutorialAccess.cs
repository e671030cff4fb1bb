/*
 * A marker interface without members, which HeilpraktikerAccess implements.
 */
namespace de.brirotor.Heilpraktiker.Model.AccessLayer
{
    public interface ITutorialAccess
    {
    }
}
