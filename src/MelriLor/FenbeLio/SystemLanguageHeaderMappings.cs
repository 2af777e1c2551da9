/*
 * Turns a Unity SystemLanguage into a language tag using one static table, built once when the
 * class is first used. GetHeaderStringFromSystemLanguage is the only entry point. It never returns
 * null: it gives either the table entry or an empty string for any language the table lacks.
 */
namespace MelriLor.FenbeLio
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Maps the device language to the Accept-Language value sent with every request, so the
    /// server answers in that language.
    /// </summary>
    public static class SystemLanguageHeaderMappings
    {
        /// <summary>
        /// Keys are SystemLanguage values and values are language tags. Most are two-letter codes.
        /// The two Chinese variants add a script subtag (zh-Hans, zh-Hant), and plain Chinese maps
        /// to bare zh.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, string> s_headers = new Dictionary<SystemLanguage, string>()
        {
            { SystemLanguage.Afrikaans, "af" },
            { SystemLanguage.Arabic, "ar" },
            { SystemLanguage.Basque, "eu" },
            { SystemLanguage.Belarusian, "be" },
            { SystemLanguage.Bulgarian, "bg" },
            { SystemLanguage.Catalan, "ca" },
            { SystemLanguage.Chinese, "zh" },
            { SystemLanguage.ChineseSimplified, "zh-Hans" },
            { SystemLanguage.ChineseTraditional, "zh-Hant" },
            { SystemLanguage.Czech, "cs" },
            { SystemLanguage.Danish, "da" },
            { SystemLanguage.Dutch, "nl" },
            { SystemLanguage.English, "en" },
            { SystemLanguage.Estonian, "et" },
            { SystemLanguage.Faroese, "fo" },
            { SystemLanguage.Finnish, "fi" },
            { SystemLanguage.French, "fr" },
            { SystemLanguage.German, "de" },
            { SystemLanguage.Greek, "el" },
            { SystemLanguage.Hebrew, "he" },
            { SystemLanguage.Hungarian, "hu" },
            { SystemLanguage.Icelandic, "is" },
            { SystemLanguage.Indonesian, "id" },
            { SystemLanguage.Italian, "it" },
            { SystemLanguage.Japanese, "ja" },
            { SystemLanguage.Korean, "ko" },
            { SystemLanguage.Latvian, "lv" },
            { SystemLanguage.Lithuanian, "lt" },
            { SystemLanguage.Norwegian, "no" },
            { SystemLanguage.Polish, "pl" },
            { SystemLanguage.Portuguese, "pt" },
            { SystemLanguage.Romanian, "ro" },
            { SystemLanguage.Russian, "ru" },
            { SystemLanguage.SerboCroatian, "sh" },
            { SystemLanguage.Slovak, "sk" },
            { SystemLanguage.Slovenian, "sl" },
            { SystemLanguage.Spanish, "es" },
            { SystemLanguage.Swedish, "sv" },
            { SystemLanguage.Thai, "th" },
            { SystemLanguage.Turkish, "tr" },
            { SystemLanguage.Ukrainian, "uk" },
            { SystemLanguage.Vietnamese, "vi" },
        };

        /// <summary>
        /// Returns an empty string for SystemLanguage.Unknown, which makes the request manager
        /// drop the header.
        /// </summary>
        public static string GetHeaderStringFromSystemLanguage(SystemLanguage language)
        {
            string header;
            // A single TryGetValue both checks for the entry and reads it; for example, Japanese
            // yields "ja" and Portuguese yields "pt".
            if (s_headers.TryGetValue(language, out header))
            {
                return header;
            }

            // Reached for every language without an entry, not only Unknown, so a language missing
            // from the table sends no header at all.
            return string.Empty;
        }
    }
}
