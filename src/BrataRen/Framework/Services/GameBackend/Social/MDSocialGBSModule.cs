using BrataRen.Framework.Services.Saves;
using GameSparks.Api.Requests;

namespace BrataRen.Framework.Services.GameBackend.Social
{
	/// <summary>
	/// The game's social calls on the game backend: another player's camp, as their cloud save holds it.
	/// </summary>
	public class MDSocialGBSModule : AbstractGameBackendServiceModule
	{
		public void GetPlayerCampData(GetPlayerCampDataRequest i_request)
		{
			Send(new LogEventRequest()
					.SetEventKey("getPlayerCampData")
					.SetEventAttribute("friendPlayerId", i_request.PlayerId),
				data => i_request.OnSuccess?.Invoke(new GetPlayerCampDataResponse { PlayerHomeSaveData = data.GetString("home"), PlayerMonstersSaveData = data.GetString("monsters") }),
				i_request.OnError);
		}
	}
}
