using I2.Loc;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's languages.
	/// </summary>
	public static class LanguageManager
	{
		/// <summary>
		/// A term's English text, whatever language is being shown.
		/// </summary>
		public static string GetEnglish(string term)
		{
			string current = LocalizationManager.CurrentLanguage;
			LocalizationManager.CurrentLanguage = "English";
			string english = LocalizationManager.GetTranslation(term);
			LocalizationManager.CurrentLanguage = current;
			return english;
		}
	}
}
