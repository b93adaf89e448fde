using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

/// <summary>
/// Names the players give are checked against the word list in Resources/Data/ProfanityWords.txt:
/// a name is refused when any of its words, or the name with its spaces taken out, is on the list.
/// Case and punctuation do not count.
/// </summary>
public static class ProfanityCheck
{
	private static HashSet<string> words;

	public static bool IsProfane(string text)
	{
		if (words == null)
		{
			words = new HashSet<string>(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "ProfanityWords.txt"))
				.Select(w => w.Trim().ToLowerInvariant()).Where(w => w.Length > 0));
		}
		string[] parts = new string(text.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : ' ').ToArray())
			.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		return parts.Any(words.Contains) || words.Contains(string.Concat(parts));
	}

	/// <summary>
	/// Tells the player the name was refused.
	/// </summary>
	public static void ShowNameNotAllowedModal(string name, Action onClose = null)
	{
		ModalGeneric1ButtonDefinition definition = ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, string.Format(I2.Loc.ScriptLocalization.Get("Dialogs/Name_Not_Allowed"), name));
		definition.CloseCallback = onClose;
		PopupManager.Show(definition, PopupAdditionMode.STACK);
	}
}
