using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The rewards won away from home that wait to be brought home.
	/// </summary>
	public class SaveData_BringHome
	{
		public List<SaveData_DrawnObject> m_drawnObjectsData = new List<SaveData_DrawnObject>();
	}
}
