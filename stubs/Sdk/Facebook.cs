// Stand-in for the Facebook sign-in SDK: there is no Facebook here. Nobody is logged in until a
// test's own call logs a user in with an id and an access token.
namespace Stubs.Sdk
{
    public static class FacebookSdk
    {
        public static string UserId { get; private set; }
        public static string AccessToken { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken != null; } }

        public static void LogIn(string userId, string accessToken)
        {
            UserId = userId;
            AccessToken = accessToken;
        }

        public static void LogOut()
        {
            UserId = null;
            AccessToken = null;
        }
    }
}
