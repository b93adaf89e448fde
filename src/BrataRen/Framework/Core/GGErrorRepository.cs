/*
 * Holds a static map from error code to message template. Start copies the built-in GGCoreErrors
 * map in once, and GetErrorMessage calls Start lazily, so built-in codes resolve without an
 * explicit start. Custom codes come in through RegisterError, which throws a GGException with code
 * 99999 on invalid or repeated codes.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Core
{
    public static class GGErrorRepository
    {
        public const int ERROR_REPOSITORY_CANNOT_REGISTER = 99999;

        private static readonly Dictionary<int, string> errorRepo = new Dictionary<int, string>(); 
        /// <summary>
        /// Set only after every built-in code has registered, so a Start that throws part-way
        /// leaves it false.
        /// </summary>
        private static bool flagStarted = false;

        public static void Start(){
            if (!flagStarted){
                foreach (var errorCode in GGCoreErrors.ERROR_MESSAGE_MAP.Keys)
                {
                    RegisterError(errorCode, GGCoreErrors.ERROR_MESSAGE_MAP[errorCode]);
                }
                flagStarted = true;
            }
        }

        public static void RegisterError(Dictionary<int, string> i_errorMap){
            if (i_errorMap != null && i_errorMap.Count > 0)
            {
                foreach (var errorCode in i_errorMap.Keys)
                {
                    RegisterError(errorCode, i_errorMap[errorCode]);
                }
            }
            else {
                throw GGExceptionHelper.CreateException(GGErrorRepository.ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Invalid parameters...");
            }
        }

        public static void RegisterError(int i_errorCode, String i_errorMessage){
            if (i_errorCode <= 0 || string.IsNullOrEmpty(i_errorMessage))
            {
                // The string overload of CreateException is used here because it never reads the
                // repository, so reporting a failure cannot re-enter Start.
                throw GGExceptionHelper.CreateException(GGErrorRepository.ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Invalid parameters...");
            }

            // 99999 is kept for the repository's own failures. A custom code that clashes with a
            // built-in one throws here, or inside Start if the custom code was registered first.
            if (errorRepo.ContainsKey(i_errorCode) || i_errorCode == ERROR_REPOSITORY_CANNOT_REGISTER)
            {
                throw GGExceptionHelper.CreateException(GGErrorRepository.ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Error code already registered...");
            }

            errorRepo[i_errorCode] = i_errorMessage;
        }

        public static string GetErrorMessage(int i_errorCode)
        {
            if (!flagStarted){
                Start();
            }
            return errorRepo.ContainsKey(i_errorCode) ? errorRepo[i_errorCode] : null;
        }

        public static bool IsStarted()
        {
            return flagStarted;
        }

    }
}
