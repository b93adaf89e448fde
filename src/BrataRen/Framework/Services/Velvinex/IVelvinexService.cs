using System.Threading.Tasks;

namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// Moderation: reporting other players and the player's own warning or ban state.
    /// </summary>
    public interface IVelvinexService : IService
    {
        ReportReason[] GetReportReasons();

        Task<bool> SubmitReport(string i_reportedUserServogramId, ReportReason i_reason, string i_language = null);

        bool CanReport(string i_reportedUserServogramId);

        UserStateData GetUserState();

        void SetUserInformed();
    }
}
