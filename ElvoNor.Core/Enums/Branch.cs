/*
 * Update branch choices; GetUpdateBranch stores them by name and falls back to Beta.
 */
namespace ElvoNor.Core.Enums
{
    public enum Branch
    {
        Stable = 0,
        Beta = 1,
        Development = 2,
        Canary = 3,
        Internal = 4
    }
}
