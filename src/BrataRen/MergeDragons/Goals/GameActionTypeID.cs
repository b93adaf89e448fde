namespace BrataRen.MergeDragons.Goals
{
	/// <summary>
	/// Player actions that goals and events count.
	/// </summary>
	public enum GameActionTypeID
	{
		Merge
	}
}
