using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

/// <summary>
/// A dragon in the camp: its name, the label over it, and the home it may rest in.
/// </summary>
public class Monster : DrawnObject
{
	public static readonly List<Monster> Monsters = new List<Monster>();

	/// <summary>
	/// Cheat: every dragon acts on its own, without the player's orders.
	/// </summary>
	public static bool Cheat_AllAutonomyOn;

	internal string firstName;

	public bool Selected;
	public DrawnObject Home;

	/// <summary>
	/// The dragon's own name, or its kind's name while it has none.
	/// </summary>
	public string FirstName
	{
		get { return firstName ?? Definition.Name; }
		set { firstName = value; }
	}

	public void TryEjectFromHome()
	{
		Home = null;
	}

	/// <summary>
	/// How many kinds of dragon the player has ever had.
	/// </summary>
	public static int GetTotalDragonsDiscovered()
	{
		return DiscoveryChain.Discovered.Count(prefab => MatchObjectDefinition.Definitions.ContainsKey(prefab) && MatchObjectDefinition.Definitions[prefab].IsAMonsterDef);
	}

	protected override void Register()
	{
		base.Register();
		Monsters.Add(this);
	}

	protected override void Unregister()
	{
		base.Unregister();
		Monsters.Remove(this);
	}
}
