/*
 * Base for Velvinex responses; its validation string is empty for any shared input.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.Velvinex
{
	public class BaseResponse : GGRESTBaseResponse
	{
		public BaseResponse ()
		{}

		public override string CreateValidationString (string i_sharedS)
		{
			return string.Empty;
		}
	}
}
