/*
 * Declares the generic storage contract that the single-key management services here extend, keyed
 * by TKey. Each TModel must be a BaseStorageModel of TBizModel, so most reads come in a stored
 * form and a business form. Reads, searches and counts accept a predicate that defaults to null.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IModelManagementService<TKey, TModel, TBizModel> 
        where TModel: BaseStorageModel<TBizModel>
        where TBizModel:class
    {
        ISDbContext DbContext { get; }

        Task<bool> ExistsAsync(TKey key);

        /// <summary>
        /// Filters are Func delegates, not expression trees, so they are compiled code that a query
        /// provider cannot translate and must evaluate in memory.
        /// </summary>
        Task<bool> ExistsAsync(Func<TModel,bool> filter);
        Task AddAsync(TModel model);

        Task AddRangeAsync(IEnumerable<TModel> models);

        Task UpdateAsync(TModel model);

        Task UpdateRangeAsync(IEnumerable<TModel> models);

        Task DeleteAsync(TKey key);

        Task DeleteAsync(TModel model);

        Task DeleteRangeAsync(IEnumerable<TKey> keys);

        Task DeleteRangeAsync(IEnumerable<TModel> models);

        Task<IEnumerable<TModel>> GetAllAsync(Func<TModel, bool> predicate = null);

        Task<IEnumerable<TBizModel>> GetAllBizModelsAsync(Func<TModel, bool> predicate = null);

        Task<TModel> FindAsync(TKey key);

        Task<TBizModel> FindBizModelAsync(TKey key);

        Task<ModelSearchResponse<TModel>> SearchAsync(SearchModel search, Func<TModel,bool> predicate = null);

        Task<ModelSearchResponse<TBizModel>> SearchBizModelsAsync(SearchModel search, Func<TModel, bool> predicate = null);

        TModel FirstOrDefault(Func<TModel, bool> predicate = null);
        TBizModel FirstOrDefaultBizModel(Func<TModel, bool> predicate = null);

        Task<int> CountAsync(Func<TModel, bool> predicate = null);
    }
}
