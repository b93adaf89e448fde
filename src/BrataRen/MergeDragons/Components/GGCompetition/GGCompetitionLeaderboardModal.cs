using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
	/// <summary>
	/// The competition's window: its leaderboard with the reward of each tier, and once the
	/// competition is over, the player's final rank and its reward, granted once.
	/// </summary>
	public class GGCompetitionLeaderboardModal : MonoBehaviour, IModalDialog
	{
		public const string POPUP_NAME = "GGCompetitionLeaderboardModal";

		public GGLeaderboardView LeaderboardView;
		public Component_NGUI_ModalCompetitionOver CompetitionOver;

		/// <summary>
		/// Whether the loaded live event is a competition: one that names a leaderboard.
		/// </summary>
		public static bool IsCompetitionLoaded()
		{
			GGCompetitionDefinition competition = GGEventManager.GetCompetitionDefinition();
			return GGEventManager.IsEventLoaded() && competition != null && !string.IsNullOrEmpty(competition.GetEventData().leaderboard_key);
		}

		public void InitFromDefinition(ModalDialogDefinition definition)
		{
			GGCompetitionDefinition competition = GGEventManager.GetCompetitionDefinition();
			string leaderboardKey = competition.GetEventData().leaderboard_key;
			LeaderboardView.Init(leaderboardKey);

			SaveData_Event record = GGEventManager.GetEventSaveDataForCurrentEvent();
			if (competition.GetCompetitionState() == GGCompetitionDefinition.CompetitionState.Finished && !record.m_hasCompetitionRewardBeenGiven)
			{
				CompetitionOver.Init(leaderboardKey, JsonConvert.SerializeObject(competition.GetEventData()), () =>
				{
					record.m_hasCompetitionRewardBeenGiven = true;
					GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				});
			}
		}

		public void OnCloseClicked()
		{
			CloseWindow();
		}

		public static void CloseWindow()
		{
			PopupManager.RemoveFromQueue(POPUP_NAME);
		}
	}
}
