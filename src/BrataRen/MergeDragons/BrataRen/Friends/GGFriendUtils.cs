/*
 * Turns friend gift ids into one loot orb dropped in the camp, and runs the block and report flow
 * for a friend. It decides whether the block-or-report popup may open and builds the default block
 * action. It also shows a connection-aware error when a friend service call fails, and the report
 * dialog uses the same error.
 */
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	public class GGFriendUtils
	{
		/// <summary>
		/// Unknown ids are skipped with an error message, so one bad id doesn't stop the drop. For
		/// ["A", "missing"] the orb holds only A. If no id resolves, nothing is dropped and null is
		/// returned.
		/// </summary>
		public static DrawnObject DropGiftsInCamp(List<string> giftIds)
		{
			List<SaveData_DrawnObject> giftSaveDatas = new List<SaveData_DrawnObject>();
            
			foreach (string giftId in giftIds)
			{
				MatchObjectDefinition giftObjectDefinition;
				if (MatchObjectDefinition.Definitions.TryGetValue(giftId, out giftObjectDefinition))
				{
					SaveData_DrawnObject giftSaveData = DrawnObject.Create_SaveData(giftObjectDefinition);
					giftSaveDatas.Add(giftSaveData);
				}
				else
				{
					GuiManager.ErrorMessage("Tried to collect friend gift but definition does not exist: " + giftId);
				}
			}

			if (giftSaveDatas.Count > 0)
			{
				
				var orbLabel = ScriptLocalization.Dialogs.Friend_Gift_Orb_Label;
				
				var drawnOrb = Level.CreateLevelLootOrb(giftSaveDatas);
				drawnOrb.SetLabel(orbLabel);
				Level.DropLevelLootOrb(drawnOrb);
               
				return drawnOrb;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the block as a deferred action so a caller can run it later. On success it sends
		/// the block_friend analytics event with the user's id and tag.
		/// </summary>
		public static Action GetDefaultBlockAction(GGUserModel userModel)
		{
			return () =>
			{
				// The friend is marked blocked locally before the service call, and that flag is
				// reverted if the call fails.
				var friend = userModel as GGUserModel.Friend;
				if (friend != null)
				{
					friend.IsBlocked = true;
				}
				GGServices.GetFriendService().BlockPlayer(userModel, () =>
				{
					var eventKey = "block_friend";
					GGAnalyticsHelper.SendFriendsEvent(eventKey, userModel.ServogramId, userModel.Tag);
				}, () => { if (friend != null) friend.IsBlocked = false; ShowGenericError(); });
			};
		}

		/// <summary>
		/// Returns true only when it opened the popup. Reporting must be enabled, and the user must
		/// be a Friend whose ProfileType is not 1 and who isn't already blocked. A non-Friend model
		/// passes the first check because its type is null, but it still returns false below.
		/// </summary>
		public static bool ShowBlockOrReportUser(GGUserModel userModel, Action onBlockAction)
		{
			var partnerFirstFriendType = userModel is GGUserModel.Friend ? (int?)((GGUserModel.Friend) userModel).ProfileType : null;
			var partnerIsFirstFriend = partnerFirstFriendType == 1;
			
			var canReportUser = MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !partnerIsFirstFriend;
			if (!canReportUser)
			{
				return false;
			}

			var friend = userModel as GGUserModel.Friend;
			if (friend != null)
			{
				if (friend.IsBlocked)
				{
					return false;
				}
				PopupManager.Show(new ModalBlockOrReportDefinition(userModel, onBlockAction), PopupAdditionMode.STACK);
				return true;
			}
			return false;
		}

		public static void ShowGenericError()
		{
			
			// With the backend and the internet both up, the failure shows as a generic error;
			// otherwise it shows as a connection error.
			var msgBadConnection = IsConnectionActive()
				? ScriptLocalization.Script.Friend_Generic_Error
				: ScriptLocalization.Dialogs.Friends_Connection_Error;
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, msgBadConnection, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
		}

		private static bool IsConnectionActive()
		{
			return GGServices.GetGameBackendService().IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
