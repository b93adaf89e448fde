/*
 * Shows a popup with four buyable gacha tiers for the current live event and sends a purchase
 * request for the tier the player picks. Init writes the title and chance text. It then starts two
 * async loads: one puts the event atlas and resource sprite on the resource icons, and the other
 * fills each tier's cost, resource amount, tier icon and first two reward icons. The small tier's
 * cost is kept so Update can show "0" in its place while the gacha is free. Each click handler
 * passes OnPurchase as the callback, and that callback hides the popup on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using I2.Loc;

using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons;

public class Component_NGUI_Gacha : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Show looks it up again if it is still null, but Hide uses it with no such
	/// check.
	/// </summary>
	private Component_NGUI_UITransition transition;

	public UILabel TitlePopup;
	public UILabel resourceRewardCountLabel_Small;
	public UILabel resourceRewardCountLabel_Medium;
	public UILabel resourceRewardCountLabel_Large;
	public UILabel resourceRewardCountLabel_ExtraLarge;

	public UILabel costLabel_Small;
	public UILabel costLabel_Medium;
	public UILabel costLabel_Large;
	public UILabel costLabel_ExtraLarge;

	public UISprite[] resourceIcons;
	public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Small;
	public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Medium;
	public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Large;
	public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_ExtraLarge;

	public Component_NGUI_DrawnObjectIcon gachaItemIcon_Small;
	public Component_NGUI_DrawnObjectIcon gachaItemIcon_Medium;
	public Component_NGUI_DrawnObjectIcon gachaItemIcon_Large;
	public Component_NGUI_DrawnObjectIcon gachaItemIcon_ExtraLarge;

    public UILabel ChanceLabel;

	/// <summary>
	/// Copied from the small tier once the prefab load finishes. It stays 0 until then, so Update
	/// shows "0" for the small cost before the definition arrives.
	/// </summary>
	private int smallGachaCost;

	private void Awake()
	{
		this.transition = base.GetComponent<Component_NGUI_UITransition>();
	}

	private void Update()
	{
	   	// Checked every frame, so the small cost label turns to "0" while the gacha is free and
	   	// goes back to the stored cost when it isn't. The other three cost labels are not touched
	   	// here.
	   	if( GGGachaManager.IsGachaFree() )
		{
			costLabel_Small.text = "0";
		}
		else
		{
			costLabel_Small.text = smallGachaCost.ToString();
		}
	}

	/// <summary>
	/// resourceId is used as the sprite name inside the event atlas. A null definition returns at
	/// once and leaves every label and icon as it was.
	/// </summary>
	public void Init( string resourceId, LiveEventGachaRO gachaDefinition )
	{
		if( gachaDefinition == null )
		{
			return;
		}

        GGEventDefinition e = GGEventManager.GetCurrentEvent();
        TitlePopup.text = string.Format(ScriptLocalization.Script.Thanksgiving_Event_Gacha_Title, e.EventName);
        ChanceLabel.text = string.Format(ScriptLocalization.Script.XChances, 5);

		string atlasName = e.GetEventAtlasName();
		// A null or empty atlas name skips the resource icon update entirely.
		if ( string.IsNullOrEmpty(atlasName) == false )
		{
			PrefabDB.GetPrefabAsync( atlasName, (GameObject atlasObj) =>
			{
				if ( atlasObj != null )
				{
					foreach ( var resourceIcon in resourceIcons )
					{
						if ( resourceIcon != null )
						{
							resourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
							resourceIcon.spriteName = resourceId;
						}
					}
				}
			});
		}

		// Builds the batch load list from each tier's prefab name and each item's reward id,
		// adding each name only once. For example, two tiers that share a reward give one entry.
		List<string> iconPrefabs = new List<string>();
		foreach ( KeyValuePair<string, LiveEventGachaTierRO> tier in gachaDefinition.GachaTierMap )
		{
			if ( iconPrefabs.Contains(tier.Value.PrefabName) == false )
			{
				iconPrefabs.Add(tier.Value.PrefabName);
			}

			foreach ( LiveEventGachaEntryRO item in tier.Value.Items )
			{
				if ( iconPrefabs.Contains(item.RewardId) == false )
				{
					iconPrefabs.Add(item.RewardId);
				}
			}
		}

		// The code below runs only when the batch load completes. It reads the tiers by the fixed
		// keys "small", "medium", "large" and "extra_large", and a missing key makes the
		// dictionary indexer throw.
		PrefabDB.GetPrefabsAsync( iconPrefabs, (Dictionary<string, GameObject> assets) =>
		{
			LiveEventGachaTierRO smallTier = gachaDefinition.GachaTierMap["small"];
			LiveEventGachaTierRO mediumTier = gachaDefinition.GachaTierMap["medium"];
			LiveEventGachaTierRO largeTier = gachaDefinition.GachaTierMap["large"];
			LiveEventGachaTierRO extraLargeTier = gachaDefinition.GachaTierMap["extra_large"];

			costLabel_Small.text = smallTier.Cost.ToString();
			costLabel_Medium.text = mediumTier.Cost.ToString();
			costLabel_Large.text = largeTier.Cost.ToString();
			costLabel_ExtraLarge.text = extraLargeTier.Cost.ToString();

			smallGachaCost = smallTier.Cost;

			DrawnObject.CreateIcon_ForNGUI( MatchObjectDefinition.Definitions[smallTier.PrefabName].PrefabName, gachaItemIcon_Small, false );
			DrawnObject.CreateIcon_ForNGUI( MatchObjectDefinition.Definitions[mediumTier.PrefabName].PrefabName, gachaItemIcon_Medium, false );
			DrawnObject.CreateIcon_ForNGUI( MatchObjectDefinition.Definitions[largeTier.PrefabName].PrefabName, gachaItemIcon_Large, false );
			DrawnObject.CreateIcon_ForNGUI( MatchObjectDefinition.Definitions[extraLargeTier.PrefabName].PrefabName, gachaItemIcon_ExtraLarge, false );

			// Small and medium show only a lower bound, so MinResource 10 reads "10+". Large and
			// extra large show a range, so 40 and 60 read "40-60".
			resourceRewardCountLabel_Small.text = string.Format( "{0}+", smallTier.MinResource );
			resourceRewardCountLabel_Medium.text = string.Format( "{0}+", mediumTier.MinResource );
			resourceRewardCountLabel_Large.text = string.Format( "{0}-{1}", largeTier.MinResource, largeTier.MaxResource );
			resourceRewardCountLabel_ExtraLarge.text = string.Format( "{0}-{1}", extraLargeTier.MinResource, extraLargeTier.MaxResource );

			// Each tier shows only its first two items. This needs at least two entries in Items
			// and two slots in the matching icon array.
			for ( int i = 0; i < 2; ++i )
			{
				MatchObjectDefinition def = MatchObjectDefinition.Definitions[smallTier.Items[i].RewardId];
				DrawnObject.CreateIcon_ForNGUI( def.PrefabName, possibleRewardIcons_Small[i], false );
			}

			for ( int i = 0; i < 2; ++i )
			{
				MatchObjectDefinition def = MatchObjectDefinition.Definitions[mediumTier.Items[i].RewardId];
				DrawnObject.CreateIcon_ForNGUI( def.PrefabName, possibleRewardIcons_Medium[i], false );
			}

			for ( int i = 0; i < 2; ++i )
			{
				MatchObjectDefinition def = MatchObjectDefinition.Definitions[largeTier.Items[i].RewardId];
				DrawnObject.CreateIcon_ForNGUI( def.PrefabName, possibleRewardIcons_Large[i], false );
			}

			for ( int i = 0; i < 2; ++i )
			{
				MatchObjectDefinition def = MatchObjectDefinition.Definitions[extraLargeTier.Items[i].RewardId];
				DrawnObject.CreateIcon_ForNGUI( def.PrefabName, possibleRewardIcons_ExtraLarge[i], false );
			}
		});
	}

	public void OnSmallGachaClicked()
	{
		// The purchase manager reports the outcome through OnPurchase.
		GGGachaManager.TryPurchaseGacha( GGGachaManager.GachaLevel.Small, OnPurchase );
	}

	public void OnMediumGachaClicked()
	{
		GGGachaManager.TryPurchaseGacha( GGGachaManager.GachaLevel.Medium, OnPurchase );
	}

	public void OnLargeGachaClicked()
	{
		GGGachaManager.TryPurchaseGacha( GGGachaManager.GachaLevel.Large, OnPurchase );
	}

	public void OnExtraLargeGachaClicked()
	{
		GGGachaManager.TryPurchaseGacha( GGGachaManager.GachaLevel.ExtraLarge, OnPurchase );
	}

	/// <summary>
	/// A failed purchase leaves the popup open so the player can try another tier.
	/// </summary>
	private void OnPurchase( bool success )
	{
		if ( success == true )
		{
			Hide();
		}
	}

	public void Show()
	{
		if ( transition == null )
		{
			transition = GetComponent<Component_NGUI_UITransition>();
		}

		transition.Show();
	}

	public void Hide()
	{
		transition.Hide();
	}

}
