using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;

public enum CategoryID
{
	ANY,
	Eggs,
	Dragons,
	MonsterHouse,
	StarterBundle_1,
	TreasureChests,
	CoinStorage,
	StoneStorage,
	HideLootInfoButtonInBuyConf,
	ProgressionDupeCase,
	ProgressionDupeCasePurchased,
	VictoryChests
}

/// <summary>
/// What merging enough objects of one definition gives: the next object of its chain.
/// </summary>
public class MatchRecipe
{
	public MatchObjectDefinition Result;
}

/// <summary>
/// One kind of object in the camp, as the object sheet (_Data_Objects) lists it; the definitions
/// are held by prefab name.
/// </summary>
public class MatchObjectDefinition
{
	public const string FILE_OBJECTS = "_Data_Objects";
	/// <summary>
	/// The objects that purchases give or hold (eggs of the egg bank, glass cases, victory chests).
	/// </summary>
	public const string FILE_PURCHASE_OBJECTS = "_Data_Objects_Purchases";
	/// <summary>
	/// The objects that can come with a copy in a glass case: its chance and price.
	/// </summary>
	public const string FILE_PROGRESSION_DUPES = "_Data_ProgressionDupes";

	public static Dictionary<string, MatchObjectDefinition> Definitions = new Dictionary<string, MatchObjectDefinition>();

	public string PrefabName;
	public string Name;
	public string NamePlural;
	public string ChainLocID;
	public int ChainPosition;
	public int ItemLevel;
	public int DragonPower;
	public string DescriptionShort_Base;
	public List<CategoryID> Categories = new List<CategoryID>();
	public MatchRecipe MatchRecipe;
	public MatchObjectDefinitionTypeID Type;
	public DiscoveryItemStateID m_discoveryState;

	/// <summary>
	/// False for a definition that comes into the camp only in another way (as a reward, say).
	/// </summary>
	public bool CanSpawnDirectly = true;

	/// <summary>
	/// What tapping the object in the camp does: the name of a custom call, or null for nothing.
	/// </summary>
	public string TapBehavior;

	/// <summary>
	/// The gems that open the object at once when tapped (a chest's unlock).
	/// </summary>
	public int OnTapGemCost;

	/// <summary>
	/// How long the object (a chest) takes to unlock by itself.
	/// </summary>
	public int UnlockSeconds;

	/// <summary>
	/// Every object here stands on one cell.
	/// </summary>
	public int WidthInTiles
	{
		get { return 1; }
	}

	public int HeightInTiles
	{
		get { return 1; }
	}

	/// <summary>
	/// The chance that making this object also offers a copy of it in a glass case, and that
	/// copy's price in gems; each in the home camp and in an event area.
	/// </summary>
	private float m_dupeChance;
	private float m_dupeChanceEvent;
	private int m_dupeCost;
	private int m_dupeCostEvent;

	public bool HasDupeChance(bool i_inEvent)
	{
		return GetDupeChance(i_inEvent) > 0f;
	}

	public float GetDupeChance(bool i_inEvent)
	{
		return i_inEvent ? m_dupeChanceEvent : m_dupeChance;
	}

	public int GetDupeCostGems(bool i_inEvent)
	{
		return i_inEvent ? m_dupeCostEvent : m_dupeCost;
	}

	/// <summary>
	/// The level-end reward package (1 to 3) that an object made in a level may be taken home in,
	/// 0 for none; its price in gems; whether it always goes home.
	/// </summary>
	public int TakeHomeTier;
	public int TakeHomeCost;
	public bool ForceTakeHome;
	public Rarity Rarity = Rarity.Rarities[RarityID.Common];

	/// <summary>
	/// What the object adds to its kind of storage; the speed the wind carries it at (0: it stands
	/// still); what it spawns around itself (null: nothing).
	/// </summary>
	public float Strength;
	public float WindSpeed;
	public SpawnBehaviorDefinition SpawnDefinition;

	public bool HasVisibleLevel
	{
		get { return ItemLevel > 0; }
	}

	public string GetVisibleLevelText()
	{
		return I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + " " + VisibleLevel;
	}

	public float GetStrength()
	{
		return Strength;
	}

	/// <summary>
	/// True for an object that belongs to a chain.
	/// </summary>
	public bool HasChain
	{
		get { return !string.IsNullOrEmpty(ChainLocID); }
	}

	public bool IsEgg
	{
		get { return Categories.Contains(CategoryID.Eggs); }
	}

	public int VisibleLevel
	{
		get { return ItemLevel; }
	}

	/// <summary>
	/// "(Level 2)".
	/// </summary>
	public string GetVisibleLevelTextShortParenthetical()
	{
		return "(" + string.Format(I2.Loc.ScriptLocalization.Script.ObjectLevelLabel_WithNumber, VisibleLevel) + ")";
	}

	/// <summary>
	/// The chain's name in the current language.
	/// </summary>
	public string ChainName
	{
		get { return I2.Loc.ScriptLocalization.Get(ChainLocID); }
	}

	public bool IsAMonsterDef
	{
		get { return this is MonsterDefinition; }
	}

	public MonsterDefinition AsMonsterDef
	{
		get { return this as MonsterDefinition; }
	}

	public bool HasCategory(CategoryID category)
	{
		return category == CategoryID.ANY || Categories.Contains(category);
	}

	/// <summary>
	/// Every definition in one of the categories, named as in the object sheet.
	/// </summary>
	public static List<MatchObjectDefinition> GetDefinitionsForCategories(string[] categories)
	{
		var ids = categories.Select(c => (CategoryID)System.Enum.Parse(typeof(CategoryID), c.Trim())).ToList();
		return Definitions.Values.Where(d => d.Categories.Any(ids.Contains)).ToList();
	}

	/// <summary>
	/// Reads the object sheet; each row's "Merges Into" names the next object of its chain.
	/// </summary>
	public static void LoadDefinitions()
	{
		Definitions = new Dictionary<string, MatchObjectDefinition>();
		var mergesInto = new Dictionary<MatchObjectDefinition, string>();
		foreach (ExcelRow row in new ExcelTextDatabase(new[] { FILE_OBJECTS, FILE_PURCHASE_OBJECTS }).Rows)
		{
			var category = (CategoryID)System.Enum.Parse(typeof(CategoryID), (string)row["Category"]);
			MatchObjectDefinition def = category == CategoryID.Dragons ? new MonsterDefinition { WorkCapacity = (int)row["Work Capacity"] } : new MatchObjectDefinition();
			def.PrefabName = (string)row["Prefab Name"];
			def.Name = (string)row["Name"];
			def.NamePlural = (string)row["Name Plural"];
			def.ChainLocID = (string)row["Chain ID"];
			def.ChainPosition = (int)row["Chain Position"];
			def.ItemLevel = (int)row["Level"];
			def.DragonPower = (int)row["Dragon Power"];
			def.DescriptionShort_Base = (string)row["Description"];
			def.Categories.Add(category);
			def.TapBehavior = row["Tap Behavior"].HasValue ? (string)row["Tap Behavior"] : null;
			def.OnTapGemCost = (int)row["On Tap Gem Cost"];
			def.UnlockSeconds = (int)row["Unlock Seconds"];
			def.TakeHomeTier = (int)row["Take Home Tier"];
			def.TakeHomeCost = (int)row["Take Home Cost"];
			def.ForceTakeHome = (bool)row["Force Take Home"];
			if (row["Rarity"].HasValue)
			{
				def.Rarity = Rarity.Rarities[(RarityID)System.Enum.Parse(typeof(RarityID), (string)row["Rarity"])];
			}
			def.Strength = (float)row["Strength"];
			def.WindSpeed = (float)row["Wind Speed"];
			if (row["Loot Spawn Nearby"].HasValue)
			{
				def.SpawnDefinition = new SpawnBehaviorDefinition(row);
			}
			AddDefinitionToDictionary(def);
			if (row["Merges Into"].HasValue)
			{
				mergesInto[def] = (string)row["Merges Into"];
			}
		}
		foreach (ExcelRow row in new ExcelTextDatabase(FILE_PROGRESSION_DUPES).Rows)
		{
			MatchObjectDefinition def = Definitions[(string)row["Prefab Name"]];
			def.m_dupeChance = (float)row["Chance"];
			def.m_dupeChanceEvent = (float)row["Chance Event"];
			def.m_dupeCost = (int)row["Cost"];
			def.m_dupeCostEvent = (int)row["Cost Event"];
		}
		foreach (KeyValuePair<MatchObjectDefinition, string> pair in mergesInto)
		{
			pair.Key.MatchRecipe = new MatchRecipe { Result = Definitions[pair.Value] };
		}
		BrataRen.MergeDragons.Saving.DiscoveryChain.BuildChains(Definitions.Values);
	}

	public static void AddDefinitionToDictionary(MatchObjectDefinition def)
	{
		Definitions[def.PrefabName] = def;
	}

}

/// <summary>
/// A creature's definition: something that walks the camp rather than standing still.
/// </summary>
public class BeingDefinition : MatchObjectDefinition
{
	public float WalkSpeed;
	public float FastSpeed;
	public bool RequiresCellPlacement = true;
	public bool ImmuneToDeathComponent;

	/// <summary>
	/// The fields every creature's sheet has: its prefab and name.
	/// </summary>
	protected void LoadRowBaseData(ExcelRow row)
	{
		PrefabName = (string)row["Prefab"];
		Name = (string)row["Name"];
		NamePlural = Name;
		CanSpawnDirectly = false;
	}
}

/// <summary>
/// A dragon's definition: what it adds to the camp's work.
/// </summary>
public class MonsterDefinition : BeingDefinition
{
	public int WorkCapacity;

	public MonsterDefinition()
	{
		Type = MatchObjectDefinitionTypeID.Monster;
	}
}
