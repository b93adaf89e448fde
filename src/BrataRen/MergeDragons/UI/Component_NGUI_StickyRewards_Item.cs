using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// One disc of the sticky rewards' wheel.
	/// </summary>
	public class Component_NGUI_StickyRewards_Item : MonoBehaviour
	{
	}
}
