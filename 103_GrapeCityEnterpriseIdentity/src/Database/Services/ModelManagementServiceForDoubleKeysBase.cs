/*
 * Generic data access for a storage entity keyed by two values, built on an EF Core context. Read
 * methods query the context's set without change tracking and can turn each entity into its
 * business form through ToBizModel. Write methods change the context and save at once, so each
 * call commits its own changes. Key lookups pass both values to FindAsync, which expects them in
 * the order of the entity's key properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class ModelManagementServiceForDoubleKeysBase<TKey1, TKey2, TModel, TBizModel> : IModelManagementServiceForDoubleKeys<TKey1, TKey2, TModel, TBizModel>
        where TModel : BaseStorageModel<TBizModel>
        where TBizModel : class
    {
        private readonly ISDbContext _dbContext;

        public ModelManagementServiceForDoubleKeysBase(ISDbContext dbContext)
        {
            this._dbContext = dbContext;
        }

        public ISDbContext DbContext => _dbContext;

        /// <summary>
        /// The predicate is a Func rather than an expression, so Where binds to the in-memory LINQ
        /// operator: rows are read and filtered on the client. The returned sequence is deferred
        /// and runs when the caller enumerates it, not inside Task.Run.
        /// </summary>
        public virtual Task<IEnumerable<TModel>> GetAllAsync(Func<TModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                if (predicate != null)
                {
                    return _dbContext.Set<TModel>().AsNoTracking().Where(predicate);
                }
                return _dbContext.Set<TModel>().AsNoTracking();
            });
        }

        /// <summary>
        /// Each entity is converted to its business model in memory as the sequence is enumerated.
        /// </summary>
        public virtual Task<IEnumerable<TBizModel>> GetAllBizModelsAsync(Func<TModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                if (predicate != null)
                {
                    return _dbContext.Set<TModel>().AsNoTracking().Where(predicate).Select(m => m.ToBizModel());
                }
                return _dbContext.Set<TModel>().AsNoTracking().Select(m => m.ToBizModel());
            });
        }

        public virtual async Task AddAsync(TModel model)
        {
            await this._dbContext.AddAsync(model);
            await this._dbContext.SaveChangesAsync();
        }
        /// <summary>
        /// Unlike FindAsync, this method treats a missing entity as an error and throws
        /// InvalidOperationException naming both keys.
        /// </summary>
        public virtual async Task DeleteAsync(TKey1 key1, TKey2 key2)
        {
            var entity = await DbContext.FindAsync<TModel>(key1, key2);
            if (entity == null)
            {
                throw new InvalidOperationException($"Model with keys ['{key1}', '{key2}'] does not exist.");
            }

            this._dbContext.Remove(entity);
            await this._dbContext.SaveChangesAsync();
        }
        public virtual async Task DeleteAsync(TModel model)
        {
            this._dbContext.Remove(model);
            await this._dbContext.SaveChangesAsync();
        }
        public virtual async Task<TModel> FindAsync(TKey1 key1, TKey2 key2)
        {
            var model = await _dbContext.FindAsync<TModel>(key1, key2);
            return model;
        }
        public virtual async Task<TBizModel> FindBizModelAsync(TKey1 key1, TKey2 key2)
        {
            var model = await _dbContext.FindAsync<TModel>(key1, key2);
            // If no row matches, the conditional call yields null rather than throwing.
            return (model as BaseStorageModel<TBizModel>)?.ToBizModel();
        }
        public async Task DeleteRangeAsync(IEnumerable<TModel> models)
        {
            this._dbContext.RemoveRange(models);
            await this._dbContext.SaveChangesAsync();
        }
        public async Task AddRangeAsync(IEnumerable<TModel> models)
        {
            await this._dbContext.AddRangeAsync(models);
            await this._dbContext.SaveChangesAsync();
        }
        public async Task UpdateAsync(TModel model)
        {
            this._dbContext.Update(model);
            await this._dbContext.SaveChangesAsync();
        }
        public async Task<bool> ExistsAsync(TKey1 key1, TKey2 key2)
        {
            var model = await _dbContext.FindAsync<TModel>(key1, key2);
            return model != null;
        }
        public Task<bool> ExistsAsync(Func<TModel, bool> predicate)
        {
            return Task.Run(() =>
            {
                return this._dbContext.Set<TModel>().Any(predicate);
            });
        }
        /// <summary>
        /// Without a predicate, Count is translated to a database count. With one, rows are loaded
        /// and counted in memory; either way the result is computed inside Task.Run.
        /// </summary>
        public Task<int> CountAsync(Func<TModel, bool> predicate)
        {
            return Task.Run(() =>
            {
                if (predicate == null)
                {
                    return _dbContext.Set<TModel>().Count();
                }
                return _dbContext.Set<TModel>().Count(predicate);
            });
        }
    }
}
