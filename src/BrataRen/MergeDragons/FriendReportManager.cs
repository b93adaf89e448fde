using BrataRen.Framework.Services.Velvinex;
using I2.Loc;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Texts of the moderation reasons: each reason id has the term "Dialogs/Report_Reason_" + id.
	/// </summary>
	public class FriendReportManager
	{
		private const string REASON_TERM_PREFIX = "Dialogs/Report_Reason_";

		private static FriendReportManager instance;

		public static FriendReportManager Instance
		{
			get { return instance ?? (instance = new FriendReportManager()); }
		}

		public string GetReasonLocalizationKey(ReportReason reason)
		{
			return REASON_TERM_PREFIX + reason.id;
		}

		/// <summary>
		/// The reason given for the player's own warning or ban, in the current language.
		/// </summary>
		public string GetReportReason(UserStateData userStateData)
		{
			return ScriptLocalization.Get(REASON_TERM_PREFIX + userStateData.reasonId);
		}
	}
}
