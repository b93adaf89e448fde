/*
 * Declares segment fetching with success and error callbacks, and segment reading as a list of
 * strings.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    public interface ICRMUserSegmentationService : IService
    {
        void FetchUserSegments(Action i_successCallback, Action i_errorCallback);

        List<string> GetUserSegments();
    }
}
