/*
 * Declares a cache of user info keyed by user key, whose add also covers the favorites tag and
 * reports added, failed or unchanged.
 */
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services
{
    internal interface IUserInfoCache
    {
        UserInfo TryGet(string userKey);
        UserCacheOpResult AddUserAndFavTag(UserInfo newUser);
        void RemoveCache(string userKey);
    }

    internal enum UserCacheOpResult { SucceessfullyAdded, FailedToAdd, NoChange }
}
