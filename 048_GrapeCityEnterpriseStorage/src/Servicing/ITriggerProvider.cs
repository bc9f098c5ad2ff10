/*
 * Declares paired before and after hooks for insert, update, delete and soft delete of an
 * envelope, each passed the current session.
 */
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够发出触发器调用的提供器。
/// </summary>
internal interface ITriggerProvider
{
	/// <summary>
	/// Each hook ending in -ing takes an attached envelope, and each ending in -ed takes a detached
	/// one, as the parameter names show.
	/// </summary>
	void OnInsertingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope);

	void OnInsertedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope);

	void OnUpdatingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope);

	void OnUpdatedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope);

	void OnDeletingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope);

	void OnDeletedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope);

	void OnSoftDeletingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope);

	void OnSoftDeletedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope);
}
