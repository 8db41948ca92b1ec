/*
 * Maps Language values to culture-name strings, such as English to "en-US".
 */
namespace ElvoNor.Localization
{
    using System.Collections.Generic;
    using System.Threading;

    public static class LanguageInfo
    {
        /// <summary>
        /// The Default entry is captured once, from the culture of the thread that first touches
        /// this class; later culture changes are not reflected.
        /// </summary>
        public static readonly Dictionary<Language, string> Mapping = new()
        {
            { Language.Default, Thread.CurrentThread.CurrentCulture.Name },
            { Language.Dutch, "nl-BE" },
            { Language.English, "en-US" },
            { Language.French, "fr-FR" },
            { Language.German, "de-DE" },
            { Language.Russian, "ru-RU" },
        };
    }
}
