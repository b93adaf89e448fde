/*
 * Chooses a gift reward at random, using each entry's chance as a relative weight, so the weights
 * need not sum to one. GGGiftVO pairs a reward ID with its weight, and GGGiftModel holds three
 * identifying strings.
 */
using System;
using UnityEngine;
using BrataRen.Framework.Logger;

/// <summary>
/// Picks a random gift reward, weighted by the chance of each entry in the gift table.
/// </summary>
public class GGGiftManager  {
	
	public GGGiftManager()
	{
	}

    #region Common Gift Helpers
    public static GGGiftVO GetRandomGift()
    {
        GGGiftVO o_gift = GiftData[0];

        float totalChance = 0;
        foreach(GGGiftVO gift in GiftData)
        {
            totalChance += gift.chance;
        }

        // The draw lies in [0, total], and the first entry whose running sum exceeds it wins. The
        // table totals 0.7849, so Magic_Coin_1_Root, covering 0.0183 to 0.3033, is picked about
        // 36% of the time. Zero-weight entries never win, and a draw equal to the total falls back
        // to the first entry.
        float randomValue = UnityEngine.Random.value * totalChance;
        float chanceCounter = 0;

        foreach (GGGiftVO gift in GiftData)
        {
            chanceCounter += gift.chance;
            if (chanceCounter > randomValue)
            {
                o_gift = gift;
                break;
            }
        }

        return o_gift;
    }
    #endregion

    private static GGGiftVO[] GiftData = new GGGiftVO[] {
        new GGGiftVO("Dreamflower_3", 0.0033f),
        new GGGiftVO("Dreamflower_2", 0.015f),
        new GGGiftVO("Magic_Coin_1_Root", 0.285f),
        new GGGiftVO("Life_Orb_1_Root", 0.285f),
        new GGGiftVO("Dreamflower_1", 0.02f),
        new GGGiftVO("Green_Tree_1", 0.02f),
        new GGGiftVO("Green_Tree_2", 0.0033f),
        new GGGiftVO("Elder_Tree_1", 0.0033f),
        new GGGiftVO("Autumn_Tree_Leaf", 0.02f),
        new GGGiftVO("Grass_1",	0f),
        new GGGiftVO("Unearthed Skeleton", 0f),
        new GGGiftVO("Dragon_Friend_0", 0.03f),
        new GGGiftVO("Dragon_Friend_0_Fragment", 0.1f)
    };
}

public class GGGiftVO
{
    public string rewardId;
    public float chance;

    public GGGiftVO (string rewardId, float chance)
    {
        this.rewardId = rewardId;
        this.chance = chance;
    }
}

public class GGGiftModel
{
    public string PlayerId;
    public string GiftId;
    public string GiftRequestKey;

    public GGGiftModel(string i_playerId, string i_giftId, string i_giftRequestKey)
    {
        PlayerId = i_playerId;
        GiftId = i_giftId;
        GiftRequestKey = i_giftRequestKey;
    }
}
