/*
 * Tool states with explicit numbers, from NotSupported at -1 up to Subscriber at 6.
 */
namespace ElvoNor.Core.Enums
{
    public enum ZentalioToolState
    {
        NotSupported = -1,
        NotApplicable = 0,
        NotDownloaded = 1,
        Downloaded = 2,
        NotInstalled = 3,
        OutDated = 4,
        UpToDate = 5,
        Subscriber = 6
    }
}
