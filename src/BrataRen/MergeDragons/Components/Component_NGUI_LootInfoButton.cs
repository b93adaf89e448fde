using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
	/// <summary>
	/// The info button beside an object that gives loot: it holds the object it tells about.
	/// </summary>
	public class Component_NGUI_LootInfoButton : MonoBehaviour
	{
		public MatchObjectDefinition Definition;

		public void SetObject(MatchObjectDefinition definition)
		{
			Definition = definition;
		}
	}
}
