/*
 * Declares the storage contract for models identified by a pair of keys, with the same
 * stored-to-business model constraint as the single-key contract. It offers add, update and delete
 * by key pair or model. It also has key-pair lookups in both forms, filtered reads, existence
 * checks and counts.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IModelManagementServiceForDoubleKeys<TKey1, TKey2, TModel, TBizModel>
        where TModel : BaseStorageModel<TBizModel>
        where TBizModel : class
    {
        ISDbContext DbContext { get; }

        Task AddAsync(TModel model);

        Task AddRangeAsync(IEnumerable<TModel> models);

        Task DeleteAsync(TKey1 key1, TKey2 key2);

        Task UpdateAsync(TModel model);

        Task DeleteAsync(TModel model);

        Task DeleteRangeAsync(IEnumerable<TModel> models);

        Task<IEnumerable<TModel>> GetAllAsync(Func<TModel, bool> predicate = null);

        Task<IEnumerable<TBizModel>> GetAllBizModelsAsync(Func<TModel, bool> predicate = null);

        Task<TModel> FindAsync(TKey1 key1, TKey2 key2);

        Task<TBizModel> FindBizModelAsync(TKey1 key1, TKey2 key2);

        Task<bool> ExistsAsync(TKey1 key1, TKey2 key2);

        Task<bool> ExistsAsync(Func<TModel, bool> predicate);

        /// <summary>
        /// Unlike the single-key contract, CountAsync here has no default predicate, so callers
        /// must pass one.
        /// </summary>
        Task<int> CountAsync(Func<TModel, bool> predicate);
    }
}
