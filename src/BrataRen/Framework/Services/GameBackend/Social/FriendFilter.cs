/*
 * Enums for choosing which friends to list, by app install state.
 */
namespace BrataRen.Framework.Services.GameBackend.Social
{
    public enum FilterType
    {
        ALL,
        APP_USERS,
        NON_APP_USERS
    }

    public enum FriendListType
    {
        INSTALLED,
        NOT_INSTALLED
    }
}
