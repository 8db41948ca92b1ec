/*
 * Lists five named languages plus a Default entry.
 */
namespace ElvoNor.Localization
{
    public enum Language
    {
        /// <summary>
        /// Being first, Default is zero, so an unassigned Language value equals Default.
        /// </summary>
        Default,
        Dutch,
        English,
        French,
        German,
        Russian
    }
}
