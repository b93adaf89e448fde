using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;

/// <summary>
/// Tutorial tips: each shows once (its text is the terms "Tips/{id}_Header" and "Tips/{id}_Body"),
/// and the tips seen are kept in the DB.
/// </summary>
public static class TomeTip
{
	internal const string k_dbKeySeen = "md__tometips_seen";

	private static List<string> getSeen()
	{
		string seen = GGServices.GetDB().GetString(k_dbKeySeen, string.Empty);
		return seen.Split(',').Where(s => s.Length > 0).ToList();
	}

	/// <summary>
	/// Shows the tip unless it was seen already (DEBUG.Tips_AllowRepeats shows it again).
	/// </summary>
	public static void ShowDialog(string i_tipID)
	{
		List<string> seen = getSeen();
		if (seen.Contains(i_tipID) && !DEBUG.Tips_AllowRepeats)
		{
			return;
		}
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(LocalizationManager.GetTranslation("Tips/" + i_tipID + "_Header"), LocalizationManager.GetTranslation("Tips/" + i_tipID + "_Body")));
		if (!seen.Contains(i_tipID))
		{
			seen.Add(i_tipID);
			GGServices.GetDB().SetString(k_dbKeySeen, string.Join(",", seen), true);
		}
	}

	/// <summary>
	/// Forgets every tip seen, so all show again.
	/// </summary>
	public static void ResetAllProgress()
	{
		GGServices.GetDB().Remove(k_dbKeySeen);
		GGServices.GetDB().PersistData();
	}
}
