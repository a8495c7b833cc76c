// Working replacement for I2 Localization's LocalizationManager: the current language and the
// translations read from the game's languages text asset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Reads the text asset "I2Languages" (src/Resources/I2Languages.txt) once: a header line
    /// "Term;en;de" naming the language codes, then one line per term with its texts in those
    /// columns, split on ';'. Blank lines are skipped.
    /// </summary>
    public static class LocalizationManager
    {
        private const string LANGUAGES_ASSET = "I2Languages";
        private const string DEFAULT_LANGUAGE = "en";

        private static string[] s_languageCodes;
        private static Dictionary<string, string[]> s_terms;

        static LocalizationManager()
        {
            CurrentLanguageCode = DEFAULT_LANGUAGE;
            // A new host run starts in English and reads the asset afresh.
            Host.Resetting += OnHostResetting;
        }

        public static string CurrentLanguageCode { get; set; }

        /// <summary>
        /// The term's text in the current language, or null when it has none.
        /// </summary>
        internal static string GetTranslation(string _term)
        {
            if (s_terms == null)
            {
                LoadLanguages();
            }

            string[] texts;
            if (_term == null || !s_terms.TryGetValue(_term, out texts))
            {
                return null;
            }

            int column = Array.IndexOf(s_languageCodes, CurrentLanguageCode);

            if (column < 1 || column >= texts.Length || texts[column].Length == 0)
            {
                return null;
            }

            return texts[column];
        }

        private static void LoadLanguages()
        {
            s_languageCodes = new string[0];
            s_terms = new Dictionary<string, string[]>();

            TextAsset asset = Resources.Load<TextAsset>(LANGUAGES_ASSET);
            if (asset == null)
            {
                Debug.LogError("I2: languages asset " + LANGUAGES_ASSET + " not found");
                return;
            }

            string[] lines = asset.text.Split('\n');
            bool header = true;

            foreach (string rawLine in lines)
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                string[] columns = line.Split(';');
                if (header)
                {
                    s_languageCodes = columns;
                    header = false;
                }
                else
                {
                    s_terms[columns[0]] = columns;
                }
            }
        }

        private static void OnHostResetting()
        {
            CurrentLanguageCode = DEFAULT_LANGUAGE;
            s_terms = null;
        }
    }
}
