/*
 * Holds the per-run state of a pipeline that reads data for a set of entities, writes it to files,
 * transports the files and loads them into MonetDb. The context tracks which entities are still
 * pending, collects one success or failure result per entity, and keeps per-entity row counts and
 * local/remote file path pairs that later stages read back. CreateInstance publishes the new
 * context through GetDataContextAccessor so Current can reach it, and Dispose clears that slot.
 * Continue stays true while any entity is pending, and GetResult throws until none are. Progress,
 * success and failure events go to an IProgressLogger, and exceptions thrown by the logger are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context
{
    internal class GetDataContext : PipelineContext, IDisposable
    {
        /// <summary>
        /// Pending entities, built from the constructor array, so duplicates collapse under IEntity
        /// equality. An entity leaves this set when its first result is recorded.
        /// </summary>
        private readonly HashSet<IEntity> _entities;
        /// <summary>
        /// Keyed by entity.Id. AddLocalFiles must run for an entity before AddRemoteFiles,
        /// GetLocalFiles or GetRemoteFiles, or those throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, LocalRemoteFileMap> _fileMap;
        /// <summary>
        /// Row counts registered ahead of the result, used when AddSuccessResult receives no count.
        /// </summary>
        private readonly Dictionary<string, long> _rowCount;
        private readonly List<IEntityResult> _result;
        private readonly IProgressLogger _progressLogger;
        private readonly IEnumerable<Claim>? _userClaims;

        private MonetDbNode? _node;

        protected GetDataContext(int stageCount, IEntity[] entities, IProgressLogger progressLogger,
            IEnumerable<Claim>? userClaims = null)
            : base(stageCount)
        {
            _fileMap = new Dictionary<string, LocalRemoteFileMap>();
            _rowCount = new Dictionary<string, long>();
            _entities = new HashSet<IEntity>(entities);
            _result = new List<IEntityResult>();
            _userClaims = userClaims;
            _progressLogger = progressLogger;
        }

        /// <summary>
        /// The constructor is protected, so callers outside derived types go through here. A
        /// context already in the accessor is replaced without being disposed.
        /// </summary>
        public static GetDataContext CreateInstance(int stageCount, IEntity[] entities, IProgressLogger progressLogger,
            IEnumerable<Claim>? userClaims = null)
        {
            var context = new GetDataContext(stageCount, entities, progressLogger, userClaims);
            GetDataContextAccessor.GetDataContext = context;
            return context;
        }

        public static GetDataContext? Current => GetDataContextAccessor.GetDataContext;

        public string? SchemaName { get; set; }

        public ModelId ModelId { get; set; }

        public IEnumerable<IEntity> UsableEntities => _entities;

        /// <summary>
        /// Acts only while the entity is still pending, so a repeat call, or a call after
        /// AddFailResult, is ignored. A null count falls back to the registered one: after
        /// RegisterRowCount(e, 500), AddSuccessResult(e, null, p) logs and stores 500. With neither
        /// count, the result is still stored with a null count, but no success is logged.
        /// </summary>
        public void AddSuccessResult(IEntity entity, long? rowCount, RefreshPolicy? refreshPolicy)
        {
            if (_entities.Remove(entity))
            {
                if (rowCount == null && _rowCount.TryGetValue(entity.Id, out var value))
                {
                    rowCount = value;
                }

                if (rowCount.HasValue)
                {
                    LogSuccess(entity, rowCount.Value);
                }

                _result.Add(new SuccessEntityResult(entity, rowCount, refreshPolicy));
            }
        }

        public void AddSuccessResult(IEntity entity, RefreshPolicy? refreshPolicy)
        {
            AddSuccessResult(entity, null, refreshPolicy);
        }

        /// <summary>
        /// Follows the same first-result-wins rule as AddSuccessResult, so a failure after a
        /// success for the same entity is dropped.
        /// </summary>
        public void AddFailResult(IEntity entity, Exception exception, Type middleware)
        {
            if (_entities.Remove(entity))
            {
                LogFail(entity, exception);
                _result.Add(new FailEntityResult(entity, exception, middleware));
            }
        }

        /// <summary>
        /// Throws error 100003 with the still-pending entities attached while any remain. Otherwise
        /// it returns every recorded success and failure in the order they were added.
        /// </summary>
        public virtual IPipelineResult GetResult()
        {
            if (_entities.Any())
            {
                throw new ClusterFunctionalitiesException(100003,
                        "Some of the entities are not yet completed.", null)
                    .AddInfo("entities", _entities.ToArray());
            }

            return new GetDataResult
            {
                EntityResults = _result.ToArray()
            };
        }

        public GetDataContext AddLocalFiles(IEntity entity, string[] localFilePaths)
        {
            // Dictionary.Add throws ArgumentException if local files are added twice for the same
            // entity Id.
            _fileMap.Add(entity.Id, new LocalRemoteFileMap { LocalFiles = localFilePaths });
            return this;
        }

        public GetDataContext AddRemoteFiles(IEntity entity, string[] remoteFilePaths)
        {
            // Updates the entry that AddLocalFiles created. Both Add methods return this so that
            // calls can be chained.
            _fileMap[entity.Id].RemoteFiles = remoteFilePaths;
            return this;
        }

        public string[]? GetLocalFiles(IEntity entity)
        {
            return _fileMap[entity.Id].LocalFiles;
        }

        public string[]? GetRemoteFiles(IEntity entity)
        {
            return _fileMap[entity.Id].RemoteFiles;
        }

        public MonetDbNode? MonetDbNode
        {
            get => _node;
            set => _node = value;
        }

        /// <summary>
        /// Drops to false once every entity has a result, or after Dispose has cleared the pending
        /// set.
        /// </summary>
        public override bool Continue => _entities.Count > 0;

        public override bool WaitingForDbLock => true;

        public override bool Rebuild => false;

        internal IEnumerable<IEntityResult> Results => _result;

        /// <summary>
        /// Falls back to UserContext.Current when no claims were passed to CreateInstance.
        /// </summary>
        public override IEnumerable<Claim> UserClaims => _userClaims ?? UserContext.Current;

        /// <summary>
        /// Only pending entities are registered. Dictionary.Add throws if the same entity Id is
        /// registered twice.
        /// </summary>
        public void RegisterRowCount(IEntity entity, long rowCount)
        {
            if (_entities.Contains(entity))
            {
                _rowCount.Add(entity.Id, rowCount);
            }
        }

        /// <summary>
        /// Returns null when nothing was registered for the entity's Id, so callers can tell
        /// "unknown" from a count of zero.
        /// </summary>
        public long? GetRowCount(IEntity entity)
        {
            if (!_rowCount.TryGetValue(entity.Id, out var rowCount))
            {
                return null;
            }

            return rowCount;
        }

        #region write progress log

        internal void LogOpenConnection(IEntity entity, string query, string providerName, string connectionString)
        {
            LogProgress(entity, Progress.OpenConnection, new Dictionary<string, object?>()
            {
                { "query", query },
                { "providerName", providerName },
                { "connectionString", connectionString }
            });
        }

        internal void LogCloseConnection(IEntity entity)
        {
            LogProgress(entity, Progress.CloseConnection);
        }

        internal void LogBeginReadData(IEntity entity, IReadOnlyList<(string Name, Type ClrDataType, DbColumnLogicalDataType LogicalDataType)> columns)
        {
            LogProgress(entity, Progress.BeginReadData, new Dictionary<string, object?>() {{"columns", columns}});
        }

        internal void LogEndReadData(IEntity entity, long rowCount)
        {
            LogProgress(entity, Progress.EndReadData, new Dictionary<string, object?>() {{"rowCount", rowCount}});
        }

        internal void LogBeginTransform(IEntity entity,
            IReadOnlyList<(string Name, Type ClrDataType, Type ClrValueType)> columns)
        {
            LogProgress(entity, Progress.BeginTransform, new Dictionary<string, object?>() {{"columns", columns}});
        }

        internal void LogEndTransform(IEntity entity, long rowCount)
        {
            LogProgress(entity, Progress.EndTransform, new Dictionary<string, object?>() {{"rowCount", rowCount}});
        }

        internal void LogBeginWriteToFiles(IEntity entity)
        {
            LogProgress(entity, Progress.BeginWriteToFiles);
        }

        internal void LogEndWriteToFiles(IEntity entity, string[] filePaths, long rowCount)
        {
            LogProgress(entity, Progress.EndWriteToFiles, new Dictionary<string, object?>()
            {
                {
                    "filePaths", filePaths
                },
                { "rowCount", rowCount }
            });
        }

        /// <summary>
        /// Logs one event for each entity still pending at the time of the call, so entities that
        /// already have a result get no entry.
        /// </summary>
        internal void LogFindMonetDbNode()
        {
            foreach (var i in _entities)
            {
                LogProgress(i, Progress.FindMonetDbNode);
            }
        }

        internal void LogBeginTransportFiles(IEntity entity, string[] localFilePaths)
        {
            LogProgress(entity, Progress.BeginTransportFiles, new Dictionary<string, object?>()
            {
                {
                    "localFilePaths", localFilePaths
                }
            });
        }

        internal void LogEndTransportFiles(IEntity entity, string[]? remoteFilePaths, TransportStatus status)
        {
            LogProgress(entity, Progress.EndTransportFiles, new Dictionary<string, object?>()
            {
                {
                    "remoteFilePaths", remoteFilePaths
                },
                { "status", status }
            });
        }

        internal void LogBeginLoadToMonetDb(IEntity entity)
        {
            LogProgress(entity, Progress.BeginLoadToMonetDb);
        }

        internal void LogEndLoadToMonetDb(IEntity entity)
        {
            LogProgress(entity, Progress.EndLoadToMonetDb);
        }

        /// <summary>
        /// The null-conditional call skips logging when there is no logger. The catch swallows any
        /// exception, so a logger error never aborts result recording.
        /// </summary>
        internal void LogSuccess(IEntity entity, long rowCount)
        {
            try
            {
                _progressLogger?.LogSuccess(ModelId.ModelDocumentId, entity, rowCount);
            }
            catch
            {
                // ignored
            }
        }

        internal void LogFail(IEntity entity, Exception ex)
        {
            try
            {
                _progressLogger?.LogFail(ModelId.ModelDocumentId, entity, ex);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Shared by the Log* helpers. The state is null for events that carry no details, such as
        /// BeginWriteToFiles.
        /// </summary>
        private void LogProgress(IEntity entity, Progress progress, Dictionary<string, object?>? state = null)
        {
            try
            {
                _progressLogger?.LogProgress(ModelId.ModelDocumentId, entity, progress, state);
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        #region dispose

        private bool disposedValue;

        /// <summary>
        /// Local paths are set by AddLocalFiles. Remote paths stay null until AddRemoteFiles fills
        /// them in.
        /// </summary>
        private class LocalRemoteFileMap
        {
            public string[]? LocalFiles { get; set; }
            public string[]? RemoteFiles { get; set; }
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true. It clears the accessor slot, so
        /// Current then returns null, and it empties the pending set, file map and results.
        /// disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    GetDataContextAccessor.GetDataContext = null;
                    _entities.Clear();
                    _fileMap.Clear();
                    _result.Clear();
                }

                _node = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
