/*
 * Holds the program-wide SystemType in a static property that defaults to Windows.
 */
namespace de.brirotor.Heilpraktiker.Common;

public static class SystemConfiguration
{
    public static SystemType CurrentSystemType { get; set; }
}
