/*
 * Maps external users to local users. It looks up the local user for an external id, and lists
 * mappings by provider name, by external user models or by a predicate over stored mappings. It
 * creates mappings from a MappingUserModel and deletes them in bulk through a biz model.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserMappingManagementService:IModelManagementService<string,UserMappingModel,UserMappingDetail>
    {
        Task<UserModel> GetMappedUserAsync(string externalUserId);
        Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(string providerName);
        Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(IEnumerable<ExternalUserModel> externalUsers);
        Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(System.Func<UserMappingModel,bool> filter);
        /// <summary>
        /// 映射用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task MappingUsersAsync(MappingUserModel model);
        Task DeleteUserMappingsAsync(DeleteUserMappingsBizModel model);
    }
}
