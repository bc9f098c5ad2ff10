/*
 * Stores custom user properties keyed by user and property, each holding several string values. A
 * user's properties can be read and replaced either by property id or by property name, and the
 * values of one property can be listed without naming a user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserPropertyManagementService : IModelManagementServiceForDoubleKeys<string, string, UserPropertyModel,UserPropertyModel>
    {
        Task<Dictionary<string, IEnumerable<string>>> GetUserPropertiesAsync(string userId);
        Task<IEnumerable<string>> GetUserPropertyByIdAsync(string userId, string propertyId);
        Task<IEnumerable<string>> GetUserPropertyByNameAsync(string userId, string propertyName);
        Task UpdateUserPropertiesByIdAsync(string userId, Dictionary<string, IEnumerable<string>> properties);
        Task UpdateUserPropertiesByNameAsync(string userId, Dictionary<string, IEnumerable<string>> properties);

        Task<IEnumerable<string>> GetPropertyValuesByIdAsync(string propertyId);
        Task<IEnumerable<string>> GetPropertyValuesByNameAsync(string propertyName);
    }
}
