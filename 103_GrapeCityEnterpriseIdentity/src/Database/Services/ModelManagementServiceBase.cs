/*
 * Provides generic data access over one injected EF Core context for a storage entity type, and
 * converts stored entities to business objects through their ToBizModel method. Each write method
 * stages its change on the shared context and then calls SaveChangesAsync. So every call commits
 * on its own and also flushes any other changes pending on that context. Key lookups go through
 * FindAsync, while the list, count and existence methods enumerate the entity set and apply the
 * caller's delegate in memory. Subclasses supply the context and can override any member.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.EntityFrameworkCore;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services {
    public abstract class ModelManagementServiceBase<TKey, TModel, TBizModel>
        : IModelManagementService<TKey, TModel, TBizModel>
        where TModel : BaseStorageModel<TBizModel>
        where TBizModel : class {
        /// <summary>
        /// Every method uses this context, and it is exposed through DbContext. Entities returned
        /// from key lookups stay tracked by it, so later updates or deletes of them should go
        /// through this same instance.
        /// </summary>
        protected readonly ISDbContext _dbContext;

        protected ModelManagementServiceBase(ISDbContext dbContext) {
            _dbContext = dbContext;
        }

        public ISDbContext DbContext => _dbContext;

        public virtual async Task AddAsync(TModel model) {
            await _dbContext.AddAsync(model);
            await _dbContext.SaveChangesAsync();
        }

        public virtual async Task DeleteAsync(TKey key) {

            // A missing key makes the method a no-op with nothing saved, rather than an error.
            var target = await _dbContext.FindAsync<TModel>(key);

            if (target != null) {
                _dbContext.Remove(target);
                await _dbContext.SaveChangesAsync();
            }
        }

        public virtual async Task DeleteAsync(TModel model) {
            // Remove attaches an untracked model by its key, so a detached instance carrying the
            // right key is enough to mark the row deleted.
            _dbContext.Remove(model);

            await _dbContext.SaveChangesAsync();
        }
        /// <summary>
        /// 根据传入的主键类型获取的内容未查询并返回
        /// </summary>
        /// <param name="key">主键信息</param>
        /// <returns>返回的内容信息</returns>
        public virtual async Task<TModel> FindAsync(TKey key) => await _dbContext.FindAsync<TModel>(key);
        public virtual async Task<TBizModel> FindBizModelAsync(TKey key) {
            var model = await _dbContext.FindAsync<TModel>(key);

            // Returns null when the key has no row, because ToBizModel is only reached through the
            // null-conditional.
            return (model as BaseStorageModel<TBizModel>)?.ToBizModel();
        }

        public virtual Task<IEnumerable<TModel>> GetAllAsync(
            System.Func<TModel, bool> predicate = null
        ) {
            // The delegate is a Func, not an expression, so Where runs in memory over rows
            // streamed from the database. The returned sequence is lazy and only queries when the
            // caller enumerates it, after this task has completed.
            return Task.Run(() => {
                if (predicate != null) {
                    return _dbContext.Set<TModel>().AsNoTracking().Where(predicate);
                }

                // AsNoTracking leaves the returned entities detached, so edits to them persist
                // only when passed to UpdateAsync or UpdateRangeAsync.
                IEnumerable<TModel> result = _dbContext.Set<TModel>().AsNoTracking();

                return result;
            });

        }

        public virtual Task<IEnumerable<TBizModel>> GetAllBizModelsAsync(System.Func<TModel, bool> predicate = null) {
            return Task.Run(() => {
                if (predicate != null) {
                    return _dbContext.Set<TModel>()
                        .AsNoTracking()
                        .Where(predicate)
                        .Select(m => m.ToBizModel());
                }

                // Conversion happens row by row during enumeration, so ToBizModel runs again each
                // time the caller enumerates the result.
                IEnumerable<TBizModel> result = _dbContext.Set<TModel>()
                    .AsNoTracking()
                    .Select(m => m.ToBizModel());

                return result;
            });

        }


        public virtual async Task UpdateAsync(TModel model) {
            // Update attaches untracked models, such as those from GetAllAsync, and marks every
            // property modified, so all columns are written.
            _dbContext.Update(model);
            await _dbContext.SaveChangesAsync();
        }

        public virtual async Task UpdateRangeAsync(IEnumerable<TModel> models) {
            _dbContext.UpdateRange(models);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// 通过下天灾基信息搜索出相关信息并进行返回
        /// </summary>
        /// <param name="search">搜索模型</param>
        /// <param name="predicate">判断器</param>
        /// <returns>符合条件的返回内容</returns>
        /// <exception cref="System.NotImplementedException">功能暂时还未实现引发的异常</exception>
        public virtual Task<ModelSearchResponse<TModel>> SearchAsync(SearchModel search, System.Func<TModel, bool> predicate = null) {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// 通过搜索条件返回符合的业务信息
        /// </summary>
        /// <param name="search">搜索条件</param>
        /// <param name="predicate">判断方法</param>
        /// <returns>返回符合条件的业务数据</returns>
        /// <exception cref="System.NotImplementedException">功能暂时未实现</exception>
        public virtual Task<ModelSearchResponse<TBizModel>> SearchBizModelsAsync(SearchModel search, System.Func<TModel, bool> predicate = null) {
            throw new System.NotImplementedException();
        }

        #region 批量操作
        public virtual async Task AddRangeAsync(IEnumerable<TModel> models) {
            await _dbContext.AddRangeAsync(models);
            await _dbContext.SaveChangesAsync();
        }
        public virtual async Task DeleteRangeAsync(IEnumerable<TKey> keys) {
            // Keys are looked up one at a time, each possibly querying the database, and unknown
            // keys are skipped. For keys 1, 2 and 99 with 99 absent, only two rows are removed,
            // all in a single save.
            List<TModel> targetList = new List<TModel>();
            foreach (var item in keys) {
                var target = await DbContext.FindAsync<TModel>(item);
                if (target != null) {
                    targetList.Add(target);
                }
            }
            _dbContext.RemoveRange(targetList);
            await _dbContext.SaveChangesAsync();
        }
        public virtual async Task DeleteRangeAsync(IEnumerable<TModel> models) {
            _dbContext.RemoveRange(models);
            await _dbContext.SaveChangesAsync();
        }
        #endregion
        
        #region 公共方法
        public virtual async Task<bool> ExistsAsync(TKey key) {
            var model = await _dbContext.FindAsync<TModel>(key);

            return model != null;
        }
        public virtual Task<bool> ExistsAsync(System.Func<TModel, bool> filter) {
            return Task.Run(() => {
                // Unlike the list methods, this query and the FirstOrDefault methods use a tracked
                // set, so entities they materialize join the context.
                return _dbContext.Set<TModel>().Any(filter);
            });
        }
        public virtual TModel FirstOrDefault(System.Func<TModel, bool> predicate = null) {
            if (predicate != null) {
                return _dbContext.Set<TModel>().FirstOrDefault(predicate);
            }

            // No ordering is applied, so the row returned is whichever the database yields first;
            // the result is null when the set is empty.
            return _dbContext.Set<TModel>().FirstOrDefault();

        }
        public virtual TBizModel FirstOrDefaultBizModel(System.Func<TModel, bool> predicate = null) {
            if (predicate != null) {
                var data = _dbContext.Set<TModel>().FirstOrDefault(predicate) as BaseStorageModel<TBizModel>;
                return data?.ToBizModel();
            }

            var result = _dbContext.Set<TModel>().FirstOrDefault() as BaseStorageModel<TBizModel>;

            return result?.ToBizModel();

        }
        public virtual Task<int> CountAsync(System.Func<TModel, bool> predicate = null) {
            return Task.Run(() => {
                // Without a predicate, Count becomes a database-side count; with one, every row is
                // loaded and tested in memory.
                return predicate == null ? _dbContext.Set<TModel>().Count() : _dbContext.Set<TModel>().Count(predicate);
            });
        }
        #endregion
    }
}
