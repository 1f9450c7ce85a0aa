// Replacement of I2 Localization's LocalizationManager: a term's text comes from the small term
// table shipped as Resources/I2Languages.json ({"Category/TERM": "text"}); a term the table
// lacks stands for itself.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> _terms;

        /// <summary>
        /// The text of Term in the current language. fixForRTL only matters for right-to-left
        /// languages, which the table has none of.
        /// </summary>
        public static string GetTermTranslation(string Term, bool fixForRTL = true)
        {
            if (_terms == null)
            {
                _terms = LoadTerms();
            }
            string text;
            if (Term != null && _terms.TryGetValue(Term, out text))
            {
                return text;
            }
            return Term;
        }

        private static Dictionary<string, string> LoadTerms()
        {
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
        }
    }
}
