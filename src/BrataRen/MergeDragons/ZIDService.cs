namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The player's id for the EOS server is the user service's id.
	/// </summary>
	public class ZIDService : IZIDService
	{
		public void GetZID(System.Action<string> success, System.Action fail)
		{
			string zid = GGServices.GetUserService()?.GetUserID();
			if (string.IsNullOrEmpty(zid))
			{
				fail?.Invoke();
			}
			else
			{
				success?.Invoke(zid);
			}
		}
	}
}
