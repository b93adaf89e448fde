/*
 * Response to a user report with no fields beyond the base response; its validation string
 * override returns string.Empty for any shared value.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    public class ReportUserResponse : GGRESTBaseResponse
    {
        #region Constructors

        public ReportUserResponse() : base() { }

        #endregion

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }
    }
}
