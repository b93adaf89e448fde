using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The idle bobbing of an object's base while enabled. Drawing it is the engine's work, which
	/// this build does not have.
	/// </summary>
	public class Component_GameObjBaseAnimTween : MonoBehaviour
	{
	}
}
