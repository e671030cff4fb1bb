/*
 * Names four platform kinds; Windows, as the first member, is the default value.
 */
namespace de.brirotor.Heilpraktiker.Common;

public enum SystemType
{
    Windows,
    IOS,
    Android,
    MAUI
}
