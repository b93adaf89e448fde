using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// An orb dropped on the board: the object it is made of plus the treasures it holds.
	/// </summary>
	public class LootOrb : MonoBehaviour
	{
		public readonly List<string> Treasures = new List<string>();

		/// <summary>
		/// Creates the object of the prefab as an orb, on the free cell nearest the board's origin.
		/// </summary>
		public static DrawnObject Create(string i_prefabName)
		{
			DrawnObject obj = DrawnObject.Create(MatchObjectDefinition.Definitions[i_prefabName], 0, 0);
			obj.gameObject.AddComponent<LootOrb>();
			return obj;
		}

		public void AddTreasure(string i_prefabName)
		{
			Treasures.Add(i_prefabName);
		}
	}
}
