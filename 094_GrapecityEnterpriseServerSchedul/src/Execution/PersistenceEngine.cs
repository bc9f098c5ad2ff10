using System;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// Define persistence engine for local persistence
    /// </summary>
    public enum PersistenceEngine
    {
        /// <summary>
        /// Memory based local persistence
        /// </summary>
        InMemory,
        /// <summary>
        /// SQLite local peristence
        /// </summary>
        SQLite,
        /// <summary>
        /// Postgres local persistence
        /// </summary>
        Postgres
    }
}
