/*
 * Holds the app and client identifiers for the Wellezo integration.
 */
namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo
{
    public static class WellezoConstants
    {
        public const string AppId = "YOUR_APP_ID";
        public const string ClientId = "1";

    }
}
