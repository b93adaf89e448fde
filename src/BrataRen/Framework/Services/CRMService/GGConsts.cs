namespace BrataRen.Framework.Services.CRMService
{
    public static class GGConsts
    {
        /// <summary>
        /// The separator of the validation strings.
        /// </summary>
        public const char CHAR_DASH = '-';

        /// <summary>
        /// The context shared by the services, and its key for the shared secret.
        /// </summary>
        public const string CTX_COMMON = "ctx/common";
        public const string CTX_KEY_SHARED_S = "shared_s";
    }
}
