using I2.Loc;

namespace SportsData
{
	/// <summary>
	/// Text of a term by key and category: the I2 term "category/key".
	/// </summary>
	public static class LocalizationHelper
	{
		/// <summary>
		/// The term's text; when the term table lacks it (the lookup gives the term back or
		/// nothing), defaultValue if given, else the term itself.
		/// </summary>
		public static string Localize(string key, string category, string defaultValue = null)
		{
			string term = string.IsNullOrEmpty(category) ? key : category + "/" + key;
			string text = LocalizationManager.GetTermTranslation(term);
			if ((string.IsNullOrEmpty(text) || text == term) && defaultValue != null)
			{
				return defaultValue;
			}
			return string.IsNullOrEmpty(text) ? term : text;
		}
	}
}
