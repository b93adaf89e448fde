using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Offers the upgrade of its camp object, for gems, into the next object of its chain, with a bonus:
/// a price tag follows the object, and a tap on the tag asks to confirm.
/// </summary>
public class DirectUpgradeObject : MonoBehaviour
{
	public int UpgradeCost;
	public string BonusItem;
	public int BonusQuantity = 1;

	private Component_NGUI_DirectUpgrade m_priceTag;

	void Start()
	{
		m_priceTag = Instantiate(Resources.Load<GameObject>("NGUI_DirectUpgrade")).GetComponent<Component_NGUI_DirectUpgrade>();
		m_priceTag.Init(UpgradeCost);
		m_priceTag.SetTarget(Vector3.up, gameObject);
	}

	void OnDestroy()
	{
		if (m_priceTag != null)
		{
			Destroy(m_priceTag.gameObject);
		}
	}

	public void OnUpgradeClicked()
	{
		DrawnObject obj = GetComponent<DrawnObject>();
		MatchObjectDefinition to = obj.Definition.MatchRecipe.Result;
		Instantiate(Resources.Load<GameObject>("Modal_UpgradeConfirm")).GetComponent<Component_NGUI_ModalUpgradeConfirm>()
			.Init(obj.Definition, to, MatchObjectDefinition.Definitions[BonusItem], BonusQuantity, UpgradeCost, () => upgrade(obj, to), () => { });
	}

	private void upgrade(DrawnObject obj, MatchObjectDefinition to)
	{
		if (!Currencies.CanAfford(CurrencyID.Premium, UpgradeCost))
		{
			Currencies.ShowNotEnoughPremiumCurrency();
			return;
		}
		Currencies.Charge(CurrencyID.Premium, UpgradeCost);
		DrawnObject upgraded = obj.DestroyAndReplaceWith(to);
		for (int i = 0; i < BonusQuantity; i++)
		{
			DrawnObject.CreateAtPointAndSwoopToFreeCell(BonusItem, upgraded.Position2D);
		}
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}
}
