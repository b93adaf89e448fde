using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// A row of items, one for each entry of the data it is given: with an item prefab, each entry
	/// gets an item made from it, which is handed the entry (SetData).
	/// </summary>
	public class UI_HorisontalList : MonoBehaviour
	{
		public GameObject ItemPrefab;
		public List<object> Data = new List<object>();
		public readonly List<GameObject> Items = new List<GameObject>();

		public void SetData(List<object> data)
		{
			Data = data;
			for (int i = 0; ItemPrefab != null && i < data.Count; i++)
			{
				if (i == Items.Count)
				{
					Items.Add(NGUITools.AddChild(gameObject, ItemPrefab));
				}
				Items[i].SendMessage("SetData", data[i]);
			}
		}
	}
}
