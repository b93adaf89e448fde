/*
 * Singleton component whose Awake only logs an error that competition events are deprecated.
 */
using BrataRen.MergeDragons.Core;
using I2.Loc;
using UnityEngine;

public class PuzzleEventMagicButton : Singleton<PuzzleEventMagicButton>
{
	public GameObject ActiveStateContainer;
	public GameObject TapArrow;

	private bool ShowedTapArrowThisSession;
	public DrawnObject m_drawnObject;

	private void Awake()
	{
        Debug.LogError("Competition events are deprecated!");
        return;
	}
}
