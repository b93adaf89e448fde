using System.Collections.Generic;
using I2.Loc;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's languages: those of the terms table, each by its name in itself (its
	/// "Language/Name" term). The player's choice is kept in the DB and shown again at start.
	/// </summary>
	public static class LanguageManager
	{
		private const string k_dbKeyLanguage = "sttg/language";

		public static string CurrentLangaugeCode
		{
			get { return LocalizationManager.CurrentLanguageCode; }
		}

		/// <summary>
		/// Each language's own name, with its code.
		/// </summary>
		public static Dictionary<string, string> LocalizedLanguageNameToCode
		{
			get
			{
				var names = new Dictionary<string, string>();
				string current = LocalizationManager.CurrentLanguage;
				foreach (string language in LocalizationManager.GetAllLanguages())
				{
					LocalizationManager.CurrentLanguage = language;
					names[LocalizationManager.GetTranslation("Language/Name")] = LocalizationManager.GetLanguageCode(language);
				}
				LocalizationManager.CurrentLanguage = current;
				return names;
			}
		}

		/// <summary>
		/// Shows the saved language, or the first of the table when none was chosen.
		/// </summary>
		public static void Init()
		{
			LocalizationManager.CurrentLanguage = LocalizationManager.GetAllLanguages()[0];
			string code = GGServices.GetDB().GetString(k_dbKeyLanguage, null);
			if (code != null)
			{
				LocalizationManager.CurrentLanguageCode = code;
			}
		}

		/// <summary>
		/// Switches to the language of that name (its own name) and keeps the choice.
		/// </summary>
		public static void PlayerSelectedNewLanguage(string languageName)
		{
			string code = LocalizedLanguageNameToCode[languageName];
			LocalizationManager.CurrentLanguageCode = code;
			GGServices.GetDB().SetString(k_dbKeyLanguage, code, true);
		}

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
