using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    /// <summary>
    /// Describes what a cached-table worker run does; Failed and Expired are end states, not write
    /// operations.
    /// </summary>
    public enum CotOperation
    {
        Standby,
        Create,
        Overwrite,
        AppendData,
        Failed,
        Expired
    }

    /// <summary>
    /// Why a cached-table task could not start or finish; lock failures are told apart from
    /// exceptions so callers can retry instead of reporting an error.
    /// </summary>
    internal enum FailReason
    {
        CannotAcquireLock,
        TenantIsNull,
        SearchEntryOperation_ImmediatelyFail,
        SearchEntryOperation_LockFail,
        Exception,
        MissingCotEntry,
        UnableToWriteCotEntry
    }

    /// <summary>
    /// Every BeginTaskAsync must be paired with EndTaskAsync using the same payload, even on
    /// failure, so the directory is updated and the session is closed.
    /// </summary>
    internal interface ICotStateManager
    {
        /// <summary>
        /// create, overwrite and append COT with security considered
        /// </summary>
        Task<CotWorkerPayloadDetail> BeginTaskAsync(
            string datasetId, 
            TenantBizModel tenant, 
            bool forceUpdate, 
            bool forceOverwriteForIncrementalUpdate, 
            CancellationToken token = default);
        
        /// <summary>
        /// update COT directory and close share session
        /// warning: you must pass payload you receive from BeginTask, do not fool around by designating it yourself.
        /// </summary>
        Task EndTaskAsync(CotWorkerPayloadDetail payload, CotWorkerResponseDetail response, CancellationToken token = default);
        
        /// <summary>
        /// Call once before the first BeginTaskAsync.
        /// </summary>
        Task Initialize();
    }

    /// <summary>
    /// Tracks when each cached table was last used, so unused tables can be found and deleted.
    /// </summary>
    internal interface ICotUseRecordService
    {
        Task DeleteCotUseRecordAsync(GrapeCity.Enterprise.Storage.Facade.IStorageSession adminSession, IEnumerable<string> toBeDeletedIds);
        Task AddOrUpdateLastUsedTimeAsync(string cotKey, GrapeCity.Enterprise.Storage.Facade.IStorageSession useSession = null);
        /// <summary>
        /// Maximum time a cached-table execution is allowed to run.
        /// </summary>
        TimeSpan GetExecuteLimit();

        Task<IReadOnlyList<CotUseRecordEntry>> GetCotEntries(CancellationToken token);

        Task RemoveCotEntry(string cotUseRecordId, CotEntry cotEntry);
    }

    /// <summary>
    /// A cached table with its last use; LastUsedTime and CotUseRecordId are null when it was never used.
    /// </summary>
    internal class CotUseRecordEntry
    {
        public string CotUseRecordId { get; set; }
        public GrapeCity.Enterprise.Storage.Facade.Envelope<CotEntry> CotEntry { get; set; }
        public DateTime? LastUsedTime { get; set; }
        public DateTime Created { get; set; }
        public string TenantContextValue { get; set; }
        public string DatasetId { get; set; }
    }

    /// <summary>
    /// Adapts values to the column store, such as Arrow, that the cached table is written to.
    /// </summary>
    internal interface IConverterHandler
    {
        /// <summary>
        /// In some column store, such as arrow, the null will fail type checkings. we must replace them with some constant.
        /// </summary>
        object GetNullValue(Type actualType);

        /// <summary>
        /// The stored type may differ from the source type, for example when the store lacks a
        /// native type for it.
        /// </summary>
        Type GetFieldOutputType(Type actualType);

        /// <summary>
        /// Booleans may be stored as another type, so use GetBooleanTrueConstant rather than the
        /// literal true.
        /// </summary>
        Type GetBooleanType();

        object GetBooleanTrueConstant();

    }
}
