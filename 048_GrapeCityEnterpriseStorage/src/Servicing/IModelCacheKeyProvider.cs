namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够提供模型缓存键值的提供器。
/// </summary>
/// <remarks>Pomelo.EntityFrameworkCore.MySql 6.x及以前版本的DbContext自行处理模型缓存，不能应用该特性。</remarks>
internal interface IModelCacheKeyProvider
{
	/// <summary>
	/// 模型缓存键值。
	/// </summary>
	object ModelCacheKey
	{
		// Models for factories that return equal keys share one cache entry.
		get;
	}
}
