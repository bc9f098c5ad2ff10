/*
 * Declares low-level setters that replace the modified or created user and time recorded on an
 * Envelope or a Revision, with a synchronous and a Task-returning form for each, so async callers
 * can await the same operation.
 */
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// <see cref="StorageSession"/>提供的低级访问接口。
/// </summary>
/// <remarks>根据需要扩展更多方法。</remarks>
public interface ILowLevelStorage
{
	void OverwriteModified<TEntity>(Envelope<TEntity> envelope, string modifiedBy, DateTime modified);

	Task OverwriteModifiedAsync<TEntity>(Envelope<TEntity> envelope, string modifiedBy, DateTime modified);

	void OverwriteModified<TEntity>(Revision<TEntity> revision, string modifiedBy, DateTime modified);

	Task OverwriteModifiedAsync<TEntity>(Revision<TEntity> revision, string modifiedBy, DateTime modified);

	/// <summary>
	/// These created overloads mirror the modified ones above, one for one.
	/// </summary>
	void OverwriteCreated<TEntity>(Envelope<TEntity> envelope, string createdBy, DateTime created);

	Task OverwriteCreatedAsync<TEntity>(Envelope<TEntity> envelope, string createdBy, DateTime created);

	void OverwriteCreated<TEntity>(Revision<TEntity> revision, string createdBy, DateTime created);

	Task OverwriteCreatedAsync<TEntity>(Revision<TEntity> revision, string createdBy, DateTime created);
}
