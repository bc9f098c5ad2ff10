/*
 * Builds a get-data context for reloads that also records whether it waits on a database lock and
 * whether it is a rebuild, both fixed at construction.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System.Collections.Generic;
using System.Security.Claims;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context
{
    internal class ReloadDataContext : GetDataContext
    {
        private ReloadDataContext(int stageCount, IEntity[] entities, IProgressLogger progressLogger, IEnumerable<Claim> userClaims = null, bool waitingForLock = false, bool rebuild = false) : base(stageCount, entities, progressLogger, userClaims)
        {
            this.WaitingForDbLock = waitingForLock;
            this.Rebuild = rebuild;
        }

        /// <summary>
        /// The constructor is private, so every instance comes through here and is assigned to
        /// GetDataContextAccessor.GetDataContext before it is returned.
        /// </summary>
        public static ReloadDataContext CreateInstance(int stageCount, IEntity[] entities, IProgressLogger progressLogger, IEnumerable<Claim> userClaims = null, bool waitingForLock = false, bool rebuild = false)
        {
            var c = new ReloadDataContext(stageCount, entities, progressLogger, userClaims, waitingForLock, rebuild);
            GetDataContextAccessor.GetDataContext = c;
            return c;
        }

        public override bool WaitingForDbLock { get; }

        public override bool Rebuild { get; }
    }
}
