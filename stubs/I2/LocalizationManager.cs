// Stands in for I2 Localization's LocalizationManager (I2.Loc): no translation is shipped, so a term shows as its own name; the language follows the system language.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage => Application.systemLanguage.ToString();

        public static string CurrentLanguageCode =>
            CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == CurrentLanguage)?.TwoLetterISOLanguageName ?? string.Empty;

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null) => Term;
    }
}
