using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// How rare an object is: its name and label colours. Rarities compare in RarityID order, so
	/// Common is the lowest.
	/// </summary>
	public class Rarity
	{
		public static readonly Dictionary<RarityID, Rarity> Rarities = new Dictionary<RarityID, Rarity>
		{
			{ RarityID.Common, new Rarity(RarityID.Common, new Color(1f, 1f, 1f, 1f)) },
			{ RarityID.Rare, new Rarity(RarityID.Rare, new Color(0.3f, 0.6f, 1f, 1f)) },
			{ RarityID.Epic, new Rarity(RarityID.Epic, new Color(0.7f, 0.3f, 1f, 1f)) },
			{ RarityID.Premium, new Rarity(RarityID.Premium, new Color(1f, 0.8f, 0.2f, 1f)) },
			{ RarityID.Event, new Rarity(RarityID.Event, new Color(1f, 0.4f, 0.2f, 1f)) }
		};

		public readonly RarityID ID;
		public readonly Color TextColor;
		public readonly Color TextShadowColor = Color.black;

		private Rarity(RarityID id, Color textColor)
		{
			ID = id;
			TextColor = textColor;
		}

		/// <summary>
		/// The rarity's name in the current language.
		/// </summary>
		public string Name
		{
			get { return I2.Loc.ScriptLocalization.Get("Rarity/" + ID); }
		}

		/// <summary>
		/// Writes the text into the label in this rarity's colours.
		/// </summary>
		public void FormatRarityLabel(UILabel label, string text)
		{
			label.text = text;
			label.color = TextColor;
			label.effectColor = TextShadowColor;
		}

		public static bool operator <(Rarity a, Rarity b)
		{
			return a.ID < b.ID;
		}

		public static bool operator >(Rarity a, Rarity b)
		{
			return a.ID > b.ID;
		}
	}
}
