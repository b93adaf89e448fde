using System;
using Stubs.Sdk;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    /// <summary>
    /// The player's Facebook sign-in, as the game asks for it.
    /// </summary>
    public interface IFacebook
    {
        bool IsLoggedIn();

        /// <summary>
        /// Null while nobody is logged in.
        /// </summary>
        string GetCurrentAccessToken();

        FacebookUser GetMe();

        /// <summary>
        /// The address of the logged-in user's profile picture.
        /// </summary>
        Uri fbPicture { get; }
    }

    public class FacebookUser
    {
        public string Id;
    }

    /// <summary>
    /// The Facebook SDK's sign-in as the game's IFacebook.
    /// </summary>
    public class FacebookAdapter : IFacebook
    {
        public bool IsLoggedIn()
        {
            return FacebookSdk.IsLoggedIn;
        }

        public string GetCurrentAccessToken()
        {
            return FacebookSdk.AccessToken;
        }

        public FacebookUser GetMe()
        {
            return new FacebookUser { Id = FacebookSdk.UserId };
        }

        public Uri fbPicture
        {
            get { return new Uri("https://graph.facebook.com/" + FacebookSdk.UserId + "/picture"); }
        }
    }
}
