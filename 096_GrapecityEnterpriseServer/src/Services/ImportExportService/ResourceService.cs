using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Base of the services that export and import one kind of system setting ("sys-…" types).
    /// ResourceLocator finds them by Type; the import and export services drive them.
    /// </summary>
    public abstract class ResourceService
    {
        /// <summary>
        /// Type key under which the documents of an export are listed.
        /// </summary>
        protected const string DocumentSymbolType = "$$documents";

        public abstract string Type { get; }

        /// <summary>
        /// Types whose resources go with this one (exported together, imported before it).
        /// </summary>
        public virtual string[] AssociateTypes => null;

        public virtual Task InitExportResource(IStorageSession session, IServiceProvider serviceProvider, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public virtual Task InitImportResource(IStorageSession session, IServiceProvider serviceProvider, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public abstract IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string[] filters);

        /// <summary>
        /// Writes the setting's stream; settings without a stream have nothing to write.
        /// </summary>
        public virtual Task<SettingExportResult> ExportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Setting setting, CancellationToken token)
        {
            return Task.FromResult(CreateExportResult(true));
        }

        public abstract Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token);

        public virtual bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            return false;
        }

        /// <summary>
        /// A setting is valid when it is of this service's type and passes ValidateCore.
        /// </summary>
        public bool Validate(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            return setting != null && setting.Type == Type && ValidateCore(session, serviceProvider, setting);
        }

        protected virtual bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            return true;
        }

        public virtual Task PostAction(IStorageSession session, IServiceProvider serviceProvider, Setting setting, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Whether the given settings of an associating type pull in resources of this type, and
        /// which (the filters for GetResources).
        /// </summary>
        public virtual bool NeedGetAssociateResource(IStorageSession session, IServiceProvider serviceProvider, IEnumerable<Setting> associateSettings, out string[] associateFilters)
        {
            associateFilters = null;
            return false;
        }

        /// <summary>
        /// Ids of the documents the setting refers to.
        /// </summary>
        public virtual string[] GetRefDocuments(IStorageSession session, IServiceProvider serviceProvider, Setting setting, bool checkExistInDB = true)
        {
            return null;
        }

        public virtual bool IsReferenceDocument(Setting setting)
        {
            return false;
        }

        /// <summary>
        /// Points the setting's document references at the ids the documents got on import.
        /// </summary>
        public virtual void ReplaceRefDocumentIds(Setting setting, Dictionary<string, string> map)
        {
        }

        protected Setting CreateSetting(string id, string name, bool needStream = false)
        {
            return new Setting { Id = id, Name = name, Type = Type, NeedStream = needStream };
        }

        /// <param name="defaultValue">the setting was left as it was (the result counts as ignored)</param>
        protected SettingImportResult CreateImportResult(bool success, int? errorCode = null, string errorText = null, object context = null, bool defaultValue = false)
        {
            return new SettingImportResult
            {
                Success = success,
                Ignore = defaultValue,
                Type = Type,
                Error = success ? null : new ImportError { ErrorCode = errorCode ?? 0, ErrorText = errorText, Context = context }
            };
        }

        protected SettingImportResult CreateImportResult(bool success, int? errorCode, string errorText, string[] context)
        {
            return CreateImportResult(success, errorCode, errorText, (object)context);
        }

        /// <summary>
        /// Client for the identity service's API ("for-ResourceService": the identity address,
        /// passing on the request's authorization), where settings such as e-mail and security
        /// providers live.
        /// </summary>
        protected HttpClient CreateClient(IServiceProvider serviceProvider)
        {
            return serviceProvider.GetRequiredService<IHttpClientFactory>().CreateClient("for-ResourceService");
        }

        protected SettingExportResult CreateExportResult(bool success)
        {
            return new SettingExportResult
            {
                Success = success,
                Error = success ? null : new ImportError { ErrorText = $"Export of {Type} failed" }
            };
        }
    }
}
