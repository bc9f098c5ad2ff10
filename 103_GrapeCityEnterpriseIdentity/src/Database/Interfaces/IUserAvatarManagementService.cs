/*
 * String-keyed avatar service that finds a user's avatar by user id and adds or replaces it from
 * raw image bytes.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserAvatarManagementService : IModelManagementService<string, UserAvatarModel, UserAvatarModel>
    {
        Task<UserAvatarModel> FindByUserIdAsync(string userId);
        Task AddOrUpdateAsync(string userId, byte[] image);
    }
}
