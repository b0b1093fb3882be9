using UnityEngine.Localization;

namespace Melretec.EKP
{
    /// <summary>
    /// Resolves localized strings in the selected locale.
    /// </summary>
    public static class LocaleHandler
    {
        /// <summary>
        /// The text of a localized string. With addLineEndings, each "\n" written in the table
        /// becomes a line break.
        /// </summary>
        public static string GetLocalizedString(LocalizedString reference, bool addLineEndings = true)
        {
            var text = reference.GetLocalizedString();
            return addLineEndings ? text.Replace("\\n", "\n") : text;
        }
    }
}
