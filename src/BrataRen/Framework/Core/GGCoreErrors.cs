/*
 * Defines the built-in numeric error codes and their message templates. GGErrorRepository.Start
 * copies every pair into the repository, and GGExceptionHelper fills the {0} placeholder in each
 * template from caller arguments.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Core
{
    public static class GGCoreErrors
    {
        public const int GENERIC_EXCEPTION = 10000;
		public const int SERVICE_PARAMTERS_ARE_NOT_SET_IN_CONTEXT__ERROR_CODE = 10001;
		public const int SERVICE_NOT_INITIALIZED_OR_NOT_FOUND = 10002;
		public const int SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND = 10003;
		public const int SDK_NOT_CONFIGURED_PROPERLY_TO_RUN = 10004;
		public const int SDK_SUB_CONTEXT_CANNOT_BE_VALIDATED = 10005;
        public const int PARAMETERS_CANNOT_BE_VALIDATED = 10006;
        public const int SERVICE_ADAPTER_IS_NOT_READY = 10007;

        /// <summary>
        /// Each new code needs an entry here to get a message. It must be positive, unique and not
        /// 99999, or GGErrorRepository.Start throws while registering it. A template used without
        /// arguments keeps its literal {0}, since formatting runs only when arguments are passed.
        /// </summary>
        public static readonly Dictionary<int, string> ERROR_MESSAGE_MAP = new Dictionary<int, string>{
            { GENERIC_EXCEPTION , "An exception occured! Details: {0}" },
			{ SERVICE_PARAMTERS_ARE_NOT_SET_IN_CONTEXT__ERROR_CODE , "Context parameters are not configured properly for service \"{0}\"." },
			{ SERVICE_NOT_INITIALIZED_OR_NOT_FOUND , "Somebody is trying to access \"{0}\" but service key not found or service is not ready yet." },
			{ SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND , "Service has dependency to \"{0}\" but cannot dependent service is null or not initialized." },
			{ SDK_NOT_CONFIGURED_PROPERLY_TO_RUN , "Service SDK \"{0}\" is not properly configured. Breaking the service initialization." },
			{ SDK_SUB_CONTEXT_CANNOT_BE_VALIDATED , "Service SDK sub context cannot be validated. Details: {0}" },
            { PARAMETERS_CANNOT_BE_VALIDATED , "Cannot validate parameters passed. Details: {0}" },
            { SERVICE_ADAPTER_IS_NOT_READY , "Service communication adapter is not ready yet for service \"{0}\"" },
        };
    }
}
