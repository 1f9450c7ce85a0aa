// Replacement of I2 Localization's term lookup: the English text of a term comes from the term
// table shipped in the game's assembly (resource "I2Languages.json", a JSON object of
// "Category/TERM": "text"); a term the table lacks is returned as it is.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private const string TermTableResource = "I2Languages.json";
		private static Dictionary<string, string> _terms;

		public static string GetTermTranslation(string Term, bool FixForRTL = true)
		{
			if (string.IsNullOrEmpty(Term))
				return Term;

			string text;
			return Terms.TryGetValue(Term, out text) ? text : Term;
		}

		private static Dictionary<string, string> Terms
		{
			get
			{
				if (_terms == null)
				{
					_terms = new Dictionary<string, string>();
					Assembly assembly = typeof(LocalizationManager).Assembly;
					using (Stream stream = assembly.GetManifestResourceStream(TermTableResource))
					{
						if (stream != null)
						{
							using (var reader = new StreamReader(stream))
							{
								_terms = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()) ?? _terms;
							}
						}
					}
				}
				return _terms;
			}
		}
	}
}
