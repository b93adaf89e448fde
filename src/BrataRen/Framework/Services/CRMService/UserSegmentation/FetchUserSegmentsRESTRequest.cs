/*
 * Request for the user's segments. It adds no fields to the base request.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    public class FetchUserSegmentsRESTRequest : GGRESTBaseRequest
    {
    }
}
