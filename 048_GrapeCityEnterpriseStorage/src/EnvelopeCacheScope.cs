/*
 * Tracks which envelope ids had entity or ACL changes, and whether a private transaction scope is
 * active. NewScope clears both change sets and assigns a fresh GUID id. ResetScopeId goes back to
 * the shared "public" id, which IsInTransaction reads as no transaction. ResetChanges clears the
 * sets but keeps the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage
{
    /// <summary>
    /// IEnvelopeCacheScope的实现
    /// </summary>
    class EnvelopeCacheScope : IEnvelopeCacheScope
    {
        const string PUBLIC_SCOPE_ID = "public";

        private string _privateScopeId = PUBLIC_SCOPE_ID;
        /// <summary>
        /// A HashSet makes logging the same id twice a no-op, so each changed id is listed once.
        /// </summary>
        private HashSet<string> _changedEntities = new HashSet<string>();
        private HashSet<string> _changedAcls = new HashSet<string>();

        public void NewScope()
        {
            _changedEntities.Clear();
            _changedAcls.Clear();
            // The "n" format gives 32 hex digits with no hyphens, which can never equal "public",
            // so IsInTransaction is true after this call.
            _privateScopeId = Guid.NewGuid().ToString("n");
        }

        public void ResetScopeId()
        {
            _privateScopeId = PUBLIC_SCOPE_ID;
        }

        public void ResetChanges()
        {
            _changedEntities.Clear();
            _changedAcls.Clear();
        }

        public void LogEntityChanges(string envelopeId)
        {
            _changedEntities.Add(envelopeId);
        }

        public void LogAclChanges(string envelopeId)
        {
            _changedAcls.Add(envelopeId);
        }

        public IEnumerable<string> ListChangedEntities()
        {
            // ToArray returns a snapshot, so ids logged later do not change a list that was
            // already returned.
            return _changedEntities.ToArray();
        }

        public IEnumerable<string> ListChangedAcls()
        {
            return _changedAcls.ToArray();
        }

        public bool IsInTransaction()
        {
            return _privateScopeId != PUBLIC_SCOPE_ID;
        }
    }
}
