using System.Collections.Generic;

namespace BrataRen.MergeDragons.Saving
{
	/// <summary>
	/// The dragon book's saved part: which breeds were seen and which discovered.
	/// </summary>
	public class SaveData_DragonBook
	{
		public List<string> seenBreeds = new List<string>();
		public List<string> discoveredBreeds = new List<string>();
	}
}
