/*
 * Reads the revision archive rows of one entity type, grouped by the id of the entity they belong
 * to. The entity type, revision support and the caller's query permission are checked first.
 * Revisions are then inner-joined to undeleted envelopes, optionally filtered, ordered by version
 * and loaded in one query. The result is grouped in memory into a lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Npgsql;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 功能描述：实现 <see cref="IStorageSession" /> 接口。
    /// </summary>
    internal partial class StorageSession :
        IStorageSession,
        IDisposable,
        IExtendedStorageSession,
        IExtendedStorageSession10282021,
        IExtendedStorageSession11152021,
        IExtendedStorageSession01042022,
        IExtendedStorageSession01062022,
        ILowLevelStorage
    {
        #region 功能函数

        #region 亦步亦趋、如影随形

        #region async Task<ILookup<string, Revision<TEntity>>> _QueryRevisionArchivesAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)

        /// <summary>
        /// 内部函数：查询指定实体类型的修订档案（<see cref="Revision{TEntity}"/>）实体集合。
        /// </summary>
        /// <typeparam name="TEntity">要查询的实体类型。</typeparam>
        /// <param name="filter">对实体的过滤条件。
        /// 约定：传入的 null 表示忽略过滤条件。</param>
        /// <returns>查询结果。</returns>
        async Task<ILookup<string, Revision<TEntity>>> _QueryRevisionArchivesAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            this._EnsureEntityTypeIsValid<TEntity>();
            this._EnsureRevisionIsEnabled<TEntity>();

            // The permission check runs before any query is built, so a refused caller causes no
            // database read.
            await this._EnsureCollectionPermissionAsync<TEntity>(Operations.Query);

            // Only undeleted envelopes take part, so revisions of deleted entities drop out of the
            // join.
            var envelopes = this._QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);

            if (filter != null)
            {
                envelopes = envelopes.Where(filter);
            }

            // No tracking: the loaded revisions are read-only and are not attached to the context.
            var revisions = this._dbContext.Set<Revision<TEntity>>().AsNoTracking();

            // An inner join, so an envelope without revisions gets no key in the lookup.
            var results = await envelopes

                .Join(
                    revisions,
                    env => env.Id,
                    rev => rev.RefId,
                    (env, rev) => new { env, rev })

                .OrderBy(pair => pair.rev.Version) // Note: 排序有助于后续转字典的顺利进行。
                .Select(rev => new { rev.env.Id, rev.rev })
                .ToArrayAsync();

            // ToLookup keeps source order within each key, so an id's revisions stay in ascending
            // Version order, e.g. versions 1, 2, 3.
            return results.ToLookup(t => t.Id, t => t.rev);
        }

        #endregion // async Task<ILookup<string, Revision<TEntity>>> _QueryRevisionArchivesAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        #endregion // 亦步亦趋、如影随形

        #endregion // 功能函数
    }
}
