using System.Threading.Tasks;

namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// The moderation server's calls, one per endpoint.
    /// </summary>
    internal interface IVelvinexAdapter
    {
        Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request);

        Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request);

        Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request);
    }
}
