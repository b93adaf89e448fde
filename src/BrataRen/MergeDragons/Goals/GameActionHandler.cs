using System;

namespace BrataRen.MergeDragons.Goals
{
	/// <summary>
	/// Announces player actions on objects: each piece that goes into a merge is a Merge action.
	/// </summary>
	public static class GameActionHandler
	{
		public static event Action<GameActionTypeID, DrawnObject> OnAction;

		static GameActionHandler()
		{
			DrawnObject.OnMergeStart += piece => OnAction?.Invoke(GameActionTypeID.Merge, piece);
		}
	}
}
