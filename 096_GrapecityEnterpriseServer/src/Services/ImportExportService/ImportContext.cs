/*
 * Holds the live state of one import run: the parsed references, documents and settings, the
 * attachment and resource streams, per-item results, the services the run needs and the task doing
 * the work. Statuses are stored as ints so several threads can read and write them with volatile
 * and interlocked operations. Results go into concurrent dictionaries for the same reason.
 * ToImportContext2 copies only the lists and statuses into a serializable form.
 */
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class ImportContext
    {
        public List<Reference> Refs { get; set; }

        public List<ExportDocument2> Docs { get; set; }

        public List<Setting> Sets { get; set; }

        private int _status;

        /// <summary>
        /// Volatile access makes a status written by the import task visible to threads polling it.
        /// </summary>
        public ImportStatus Status { get => (ImportStatus)Volatile.Read(ref _status); set => Volatile.Write(ref _status, (int)value); }

        private int _settingStatus;
        public ImportStatus SettingStatus { get => (ImportStatus)Volatile.Read(ref _settingStatus); set => Volatile.Write(ref _settingStatus, (int)value); }

        public ILicensedPlugins Plugins { get; set; }

        public IStorageSessionFactory SessionFactory { get; set; }
        public IServiceScopeFactory ServiceScopeFactory { get; set; }
        public IAuditLogService AuditLogService { get; set; }

        public ICorrelationContextAccessor CorrelationContextAccessor { get; set; }

        public Task ImportTask { get; set; }


        public Dictionary<string, MemoryStream> Attachment { get; } = new Dictionary<string, MemoryStream>();

        public Dictionary<string, MemoryStream> DocumentResource { get; } = new Dictionary<string, MemoryStream>();

        public ConcurrentDictionary<string, DocumentImportResult> Result { get; } = new ConcurrentDictionary<string, DocumentImportResult>();

        public ConcurrentDictionary<string, SettingImportResult> Result2 { get; } = new ConcurrentDictionary<string, SettingImportResult>();

        /// <summary>
        /// Returns false when the status already equals newStatus. Otherwise it swaps atomically,
        /// but only if the current value is comparedStatus. Example: with status A,
        /// SwitchToNewStatus(B, A) returns true, and a second identical call returns false.
        /// </summary>
        public bool SwitchToNewStatus(ImportStatus newStatus, ImportStatus comparedStatus)
        {
            if ((int)newStatus == this._status) return false;
            return Interlocked.CompareExchange(ref this._status, (int)newStatus, (int)comparedStatus) == (int)comparedStatus;
        }

        public AuditLogData AuditLogData { get; set; }
        public ResourceLocator ResourceLocator { get; set; }
        public ILogger Logger { get; set; }

        /// <summary>
        /// The action runs when ImportTask finishes, whatever its outcome. If ImportTask is not yet
        /// set, nothing is scheduled, so set it first.
        /// </summary>
        public void AddCleanUpFunc(Action<object> action, object state)
        {
            this.ImportTask?.ContinueWith((Task t, object obj) => {
                 action(obj);
            }, state);
        }

        public Func<object, Task> ImportFunc { get; set; }

        public IUser CurrentUser { get; set; }

        public ImportContext2 ToImportContext2() => new ImportContext2
        {
            Refs = Refs,
            Docs = Docs,
            Sets = Sets,
            Status = Status,
            SettingStatus = SettingStatus
        };
    }
}
