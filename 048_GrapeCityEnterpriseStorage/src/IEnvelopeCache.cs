/*
 * Caches envelopes and their row ACL lists by envelope id, and can also look envelopes up by a
 * named custom key with one value or several. Try methods report a hit through their bool result
 * and out parameter, and Invalidate methods drop entries by id. The key-value expression methods
 * return predicates over Envelope<TEntity>, with one predicate per value in the array overload.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Storage
{
    public interface IEnvelopeCache
    {
        bool SupportCache<TEntity>();
        bool SupportCache<TEntity>(string keyName);

        void InvalidateACLs(string envelopeId);
        void InvalidateEnvelope(string envelopeId);

        bool TryGetACLs(string envelopeId, out IReadOnlyList<IRowAcl> aclList);
        bool TryGetEnvelope<TEntity>(string envelopeId, out Envelope<TEntity> envelope, bool replicationRequired = false);
        bool TryGetEnvelope<TEntity>(string keyName, string keyValue, out Envelope<TEntity> envelope);
        bool TryGetEnvelope<TEntity>(string keyName, string[] keyValues, out Envelope<TEntity> envelope);

        void SetACLs(string envelopeId, IReadOnlyList<IRowAcl> aclList);
        void SetEnvelope<TEntity>(Envelope<TEntity> envelope, bool replicationRequired = false);

        Expression<Func<Envelope<TEntity>, bool>> GetEnvelopeKeyValueExpression<TEntity>(string keyName, string keyValue);
        Expression<Func<Envelope<TEntity>, bool>>[] GetEnvelopeKeyValueExpression<TEntity>(string keyName, string[] keyValues);
    }
}
