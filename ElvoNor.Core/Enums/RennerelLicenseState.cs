/*
 * License check outcomes, each with a fixed explicit number.
 */
namespace ElvoNor.Core.Enums
{
    public enum RennerelLicenseState
    {
        NotFound = 0,
        Corrupt = 1,
        Unknown = 2,
        Expired = 3,
        Valid = 5
    }
}
