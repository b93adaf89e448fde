/*
 * Recomputes the cap of each storage currency as its base amount plus the strength of every
 * verified storage building of the matching category, logs a mismatch, and passes that figure to
 * Currencies.MakeSureCapIsAtLeast. Checks run only in a home area while unpaused: once at once
 * when the DB flag is unset, then every time the timer completes.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

public class CurrencyStorage_FixUp : MonoBehaviour
{
	bool forceFix = false;
	Timer m_secondsBetweenChecks = new Timer(300.0f);

	void Start()
	{
		if (!GGServices.GetDB().GetBool("sttg/homecapvaluefixexecuted", false))		// if we don't have it SAVED in DB, force a check.
		{
			forceFix = true;
		}
	}

	void Update()
	{
		if (!Game.InAHomeArea) return;
		if (Game.IsSimulationPaused()) return;

		// Time spent away or paused is never added, so such time doesn't count toward the
		// interval.
		m_secondsBetweenChecks.Update(Time.deltaTime);

		if (!forceFix)
		{
			if (m_secondsBetweenChecks.Done)
			{
				CheckStorage();
				m_secondsBetweenChecks.Reset();
			}
		}
		else
		{
			forceFix = false;
			CheckStorage();
			// Persisting the flag stops the forced check from running again when Start sees it.
			GGServices.GetDB().SetBool("sttg/homecapvaluefixexecuted", true, false);
		}
	}

	public void CheckStorage()
	{
		CheckCoinStorageForType(CategoryID.CoinStorage, CurrencyID.Emblems);
		CheckCoinStorageForType(CategoryID.StoneStorage, CurrencyID.Stone);
	}

	void CheckCoinStorageForType(CategoryID storageBuildingCategory, CurrencyID currencyID)
	{
		// With no buildings of this category, the cap is left untouched rather than set to base.
		if (!DrawnObject.CategoryObjects.ContainsKey(storageBuildingCategory)) return;	// dont process anything if we don't have one

		int capShouldHave = Globals.CurrencyBaseStorageAmounts[currencyID];
		List<DrawnObject> coinStorages = DrawnObject.CategoryObjects[storageBuildingCategory];

		foreach (DrawnObject coinStorage in coinStorages)
		{
			if (!coinStorage.Verify()) continue; // don't process any removed or empty items
			// Example: base 100 plus buildings of strength 50 and 30 gives 180.
			capShouldHave += (int)coinStorage.Definition.GetStrength();
		}

		if (Currencies.CurrencyCaps[currencyID] != capShouldHave)
		{
			Globals.LogUnityMessage(currencyID.ToString() + " storage check. Have: " + Currencies.CurrencyCaps[currencyID] + " [should have: " + capShouldHave + "]");
		}

		// make sure we have the amount
		Currencies.MakeSureCapIsAtLeast(currencyID, capShouldHave);
	}
}
