/*
 * Lets callers check whether an entity type has filters, then apply them to an envelope query for
 * a session.
 */
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够提供过滤器的提供器。
/// </summary>
internal interface IQueryFilterProvider
{
	bool HasFilters<TEntity>();

	IQueryable<Envelope<TEntity>> Filter<TEntity>(IQueryable<Envelope<TEntity>> query, IStorageSession session);
}
