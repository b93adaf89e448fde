/*
 * Registers the CRM service context and checks it before use. Init builds the context through
 * ContextBuilder and stores only the SDK version under the CRM context name. Validate reads the
 * Context singleton and collects every absent or empty entry into one reason string. Init does not
 * store the redeem-code dictionary, so Validate fails unless that dictionary has been put into the
 * context separately.
 */
using BrataRen.Framework.Context;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
	public class CRMServiceContextDef : ISubContextDef
	{
		public CRMServiceContextDef()
		{
		}

		public void Init()
		{
			ContextBuilder.Create().BeginContext(CRMServiceConsts.CTX_CRM_SERVICE).PutData(CRMServiceConsts.CTX_CRM_SVC_KEY_SDK_VERSION, CRMServiceConsts.SDK_VERSION, false).EndContext();
		}

		public bool Validate(out string i_reason)
		{
            UnityEngine.Debug.Log("===================================================================== 001");
            bool valid = true;
			StringBuilder reasonBuilder = new StringBuilder();
			i_reason = null;
			Context.Context context = Context.Context.GetInstance();
			// Returns early when the context is absent, so the missing-context message is then the
			// only reason reported.
			if (!context.HasContext(CRMServiceConsts.CTX_CRM_SERVICE))
			{
				valid = false;
				reasonBuilder.Append("Context ").Append(CRMServiceConsts.CTX_CRM_SERVICE).Append("is missing.");
				if (!valid && reasonBuilder.Length > 0)
				{
					i_reason = reasonBuilder.ToString();
				}
				return valid;
			}
			// The prefix is always appended, but it is copied to i_reason only when a check fails,
			// so a valid context leaves i_reason null.
			reasonBuilder.Append("Problem on context parameters : [").Append(CRMServiceConsts.CTX_CRM_SERVICE).Append("]: ");
			// The stored value must be a string: the cast throws for any other type instead of
			// reporting it as missing.
			if (!context.ContainsData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_SDK_VERSION) || context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_SDK_VERSION) == null || string.IsNullOrEmpty((string)context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_SDK_VERSION)))
			{
				valid = false;
				reasonBuilder.Append("[Missing:").Append(CRMServiceConsts.CTX_CRM_SVC_KEY_SDK_VERSION).Append("],");
			}
			if (!context.ContainsData(GGConsts.CTX_COMMON, GGConsts.CTX_KEY_SHARED_S) || context.GetData(GGConsts.CTX_COMMON, GGConsts.CTX_KEY_SHARED_S) == null || string.IsNullOrEmpty((string)context.GetData(GGConsts.CTX_COMMON, GGConsts.CTX_KEY_SHARED_S)))
			{
				valid = false;
				reasonBuilder.Append("[Missing:").Append(GGConsts.CTX_KEY_SHARED_S).Append("],");
			}
			// The `is` test also fails for null, so only a non-null Dictionary<string,
			// ICRMServiceRedeemCodeImpl> passes.
			if (!context.ContainsData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL) || context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL) == null || context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL) == null || !(context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL) is Dictionary<string, ICRMServiceRedeemCodeImpl>))
			{
				valid = false;
				reasonBuilder.Append("[Missing:").Append(CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL).Append("],");
			}
			// With two failures the reason reads "Problem on context parameters : [ctx]:
			// [Missing:a],[Missing:b]," including the trailing comma.
			if (!valid && reasonBuilder.Length > 0)
			{
				i_reason = reasonBuilder.ToString();
			}
			return valid;
		}
	}
}
