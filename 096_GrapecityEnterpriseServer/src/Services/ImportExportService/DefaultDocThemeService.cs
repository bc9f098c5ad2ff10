/*
 * Handles the portal DocumentTheme settings group, whose defaultThemeId item points to a document
 * of type "theme". Import refuses the setting when that id is empty or no matching theme document
 * exists in the session, then passes it to the base configuration import. GetRefDocuments,
 * ReplaceRefDocumentIds and IsReferenceDocument expose the id as a document reference so it can be
 * listed and remapped.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class DefaultDocThemeService : ConfigurationResourceService
    {
        public override string Type => "sys-conf-ddt";
        protected override string PluginKey { get; } = "portal";
        protected override string SettingsGroupKey { get; } = "DocumentTheme";

        public override string[] AssociateTypes => [DocumentSymbolType];

        public override Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider,
            Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            // A value that is not a string, or an empty string, fails with DefaultIsEmpty.
            if (setting.Items["defaultThemeId"] is not string defaultThemeId || string.IsNullOrEmpty(defaultThemeId))
            {
                return Task.FromResult(CreateImportResult(false, ErrorCode.DefaultIsEmpty));
            }

            // The referenced document must already be in the session with type "theme"; otherwise
            // the import fails with CannotFoundTheme and the base import is skipped.
            if (!session.Query<Document>().Any(env => env.Value.DocumentType == "theme" && env.Id == defaultThemeId))
            {
                return Task.FromResult(CreateImportResult(false, ErrorCode.CannotFoundTheme));
            }

            return base.ImportSetting(session, serviceProvider, readStream, mappings, setting, token);
        }

        public override string[]? GetRefDocuments(IStorageSession session, IServiceProvider serviceProvider, Setting setting,
            bool checkExistInDB = true)
        {
            // When checkExistInDB is true, the id is returned only if a matching theme document
            // exists; when false, the stored id is returned unchecked. The method returns null
            // when the item is absent or no match is found.
            if (setting.Items.TryGetValue("defaultThemeId", out var themeId))
            {
                if (checkExistInDB)
                {
                    var theme = session.Query<Document>()
                        .Where(p => p.Value.DocumentType == "theme" && p.Id == themeId.ToString()).FirstOrDefault();
                    if (theme != null)
                    {
                        return new[] { theme.Id };
                    }
                }
                else
                {
                    return new[] { themeId.ToString()! };
                }
            }

            return null;
        }

        public override void ReplaceRefDocumentIds(Setting setting, Dictionary<string, string>? map)
        {
            // Rewrites the id only when the map holds an entry for it. Example: with the map {"a"
            // → "b"}, a defaultThemeId of "a" becomes "b"; any other value is left unchanged.
            if (setting.Items.TryGetValue("defaultThemeId", out var themeId)
                && map != null && map.TryGetValue(themeId.ToString()!, out var newId))
            {
                setting.Items["defaultThemeId"] = newId;
            }
        }

        public override bool IsReferenceDocument(Setting setting)
        {
            return setting.Items.ContainsKey("defaultThemeId");
        }

        private class ErrorCode
        {
            public const int CannotFoundTheme = 1;
            public const int DefaultIsEmpty = 2;
        }
    }
}
