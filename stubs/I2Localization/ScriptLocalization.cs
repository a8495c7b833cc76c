// Working replacement for I2 Localization's ScriptLocalization: looks terms up from code.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's text in LocalizationManager.CurrentLanguageCode, or the term itself when
        /// the languages file has none.
        /// </summary>
        public static string Get(string _term)
        {
            return LocalizationManager.GetTranslation(_term) ?? _term;
        }
    }
}
