/*
 * Looks up claim mapping rows in three ways: all claim names, one mapping by claim name, or every
 * mapping for a property name. Both lookups upper-case the stored value and the argument, so
 * matching ignores case. Null or empty input returns null without touching the database.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// 声明映射管理服务
    /// </summary>
    public class ClaimMappingManagementService : ModelManagementServiceBase<string, ClaimMappingModel, ClaimMappingModel>,
        IClaimMappingManagementService
    {
        /// <summary>
        /// 声明映射管理服务类
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        public ClaimMappingManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// 所有可用的声明
        /// </summary>
        /// <returns>声明名称列表</returns>
        public Task<IEnumerable<string>> AvailableClaimsAsync()
        {
            // Built-in mappings get sort key 0 and the others get 1, so built-in names come first.
            // No order is set within each group.
            return Task.Run(() => DbContext.ClaimMappings.AsNoTracking()
                .OrderBy(c => c.IsBuiltIn ? 0 : 1).Select(c => c.Name).AsEnumerable());
        }

        /// <summary>
        /// 根据名称查找
        /// </summary>
        /// <param name="name">声明名称</param>
        /// <returns>声明映射实例</returns>
        public Task<ClaimMappingModel?> FindByNameAsync(string name)
        {
            return Task.Run(() =>
            {
                // A null or empty name returns null before any query is built.
                if (!string.IsNullOrEmpty(name))
                {
                    return DbContext.ClaimMappings.FirstOrDefault(c => c.Name != null && c.Name.ToUpper() == name.ToUpper());
                }
                return null;
            });
        }

        /// <summary>
        /// 根据属性名称查找
        /// </summary>
        /// <param name="prop">属性名称</param>
        /// <returns>声明映射实例列表</returns>
        public Task<IEnumerable<ClaimMappingModel>?> FindByPropNameAsync(string prop)
        {
            return Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(prop))
                {
                    // Several mappings can share one property name, so a sequence is returned. It
                    // is deferred until the caller enumerates it. An empty prop gives null rather
                    // than an empty sequence, so callers must check for null.
                    return DbContext.ClaimMappings.Where(c => c.PropName != null && c.PropName.ToUpper() == prop.ToUpper()).AsEnumerable();
                }
                return null;
            });
        }
    }
}
