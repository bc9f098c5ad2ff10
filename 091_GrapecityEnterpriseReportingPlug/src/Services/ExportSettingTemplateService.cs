/*
 * Keeps export setting templates in a storage session: it adds, lists, updates and removes them,
 * and turns each template's Roles into read or none permissions on the stored entry. Most writes
 * open a session as the local administrator through the session factory and commit with one
 * ApplyChanges call. Listing instead uses an IStorageSession taken from a fresh
 * dependency-injection scope. ApplyMigration chooses one of three seeding or rewrite steps, and
 * each one draws on the in-memory list of ten built-in templates. GetMigration first marks the
 * templates in use as scheduler templates, then picks one template per export type, adding a
 * built-in one where a type has no pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Reporting.Plugin.Collections;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
    public class ExportSettingTemplateService: IExportSettingTemplateService
    {
        /// <summary>
        /// Used only by Remove, to record the exception that made the deletion fail.
        /// </summary>
        private readonly ILogger<ExportSettingTemplateService> _logger;
        /// <summary>
        /// Opens the local-administrator sessions used by every write path and by GetMigration.
        /// </summary>
        private readonly IStorageSessionFactory _sessionFactory;
        /// <summary>
        /// Used only by Get, which creates a scope and resolves its session from it instead of
        /// using the factory.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        public ExportSettingTemplateService(ILogger<ExportSettingTemplateService> logger, IStorageSessionFactory sessionFactory, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _sessionFactory = sessionFactory;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Stores a new entity without an explicit key, so the storage layer assigns the Id that is
        /// returned. The permissions are set in the same session before ApplyChanges, so the entity
        /// and its ACL are committed together.
        /// </summary>
        public string Add(ExportSettingTemplate template)
        {
            using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
            ExportSettingTemplateEntity entity = new ExportSettingTemplateEntity();
            entity.SetData(template);
            Envelope<ExportSettingTemplateEntity> env = session.Add(entity);
            // Needs the envelope that session.Add returned, because the ACL is read and changed on
            // that envelope. A template whose Roles is null fails here, before anything is
            // committed.
            UpdatePermission(session, env, template);
            session.ApplyChanges();
            return env.Id;
        }

        /// <summary>
        /// Lists every stored template the scoped session returns and turns each envelope into a
        /// template through GetData, passing the envelope Id.
        /// </summary>
        public IEnumerable<ExportSettingTemplate> Get()
        {
            using var scope = _serviceProvider.CreateScope();
            using IStorageSession session = scope.ServiceProvider.GetRequiredService<IStorageSession>();
            // ToArray materializes the query while the session and scope are still open. A lazy
            // sequence returned from here would be enumerated only after both using blocks had
            // disposed them.
            return session.Query<ExportSettingTemplateEntity>()
                   .Select(env => env.Value.GetData(env.Id))
                   .ToArray();
        }

        /// <summary>
        /// Deletes by Id and turns any exception from Delete or ApplyChanges into a logged error
        /// and a false result. Callers therefore learn of failure only through the return value.
        /// </summary>
        public bool Remove(string id)
        {
            try
            {
                using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
                session.Delete<ExportSettingTemplateEntity>(id);
                session.ApplyChanges();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to remove ExportSettingTemplate: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Finds the stored envelope with the same Id, overwrites its data and syncs its ACL. It
        /// returns the caller's own template object rather than one read back from storage.
        /// </summary>
        public ExportSettingTemplate Update(ExportSettingTemplate template)
        {
            using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
            Envelope<ExportSettingTemplateEntity> env = session.Query<ExportSettingTemplateEntity>().FirstOrDefault(st => st.Id == template.Id);
            // An unknown Id is not an error: nothing is written and the caller gets null.
            if (null == env) return null;
            env.Value.SetData(template);
            session.Update(env, null, null, true);
            UpdatePermission(session, env, template);
            session.ApplyChanges();
            return template;
        }

        /// <summary>
        /// Runs one migration step. A MigrationType value not named in the switch does nothing, and
        /// isEnEdition is only passed along to Init and AddExcelData.
        /// </summary>
        public void ApplyMigration(bool isEnEdition, MigrationType migrationType)
        {
            switch (migrationType)
            {
                case MigrationType.Init:
                    Init(isEnEdition);
                    break;

                case MigrationType.AddExcelData:
                    AddExcelData(isEnEdition);
                    break;

                case MigrationType.LocalizeZHExcelData:
                    LocalizeZHExcelData();
                    break;
            }
        }

        /// <summary>
        /// Returns one scheduler-usable template per export type, in two phases that each use their
        /// own session. Phase one sets the Scheduler bit on every stored template listed in
        /// usedTemplateIds that lacks it. Phase two reads all templates back through Get and picks
        /// them per type, adding built-ins where a type has none.
        /// </summary>
        public IEnumerable<ExportSettingTemplate> GetMigration(IEnumerable<string> usedTemplateIds, bool isEnEdition)
        {
            using (IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                // The first ToArray loads the envelopes whose Id is in usedTemplateIds. The second
                // filter then runs GetData on those loaded envelopes and keeps only the ones whose
                // Scheduler bit is clear. Example: with used Ids {A, B}, where A already has
                // Scheduler and B does not, only B is rewritten.
                Envelope<ExportSettingTemplateEntity>[] envsToUpdate = session.Query<ExportSettingTemplateEntity>().Where(est => usedTemplateIds.Contains(est.Id)).ToArray()
                .Where(est => (est.Value.GetData(est.Id).TargetPlaces & TargetPlaces.Scheduler) != TargetPlaces.Scheduler).ToArray();
                foreach (var envToUpdate in envsToUpdate)
                {
                    ExportSettingTemplate est = envToUpdate.Value.GetData(envToUpdate.Id);
                    // The OR sets the Scheduler bit and leaves every other TargetPlaces bit as it
                    // was.
                    est.TargetPlaces |= TargetPlaces.Scheduler;
                    envToUpdate.Value.SetData(est);
                    session.Update(envToUpdate, null, null, false);
                }
                // Commits the flag changes before the using block ends, so the Get call below,
                // which opens its own session, can see them.
                session.ApplyChanges();
            }

            var result = new List<ExportSettingTemplate>();
            // Groups the stored templates by ExportType. Within each group the loop below keeps
            // only the first template that passes CanUseInScheduler, and the break stops the
            // search for that type.
            var exportTypeGroups = Get().GroupBy(t => t.ExportType, t => t);

            foreach (var typeBitGroup in exportTypeGroups)
            {
                foreach(var template in typeBitGroup)
                {
                    // The test looks only at the template's ExportType, so it gives the same
                    // answer for every template in the group. In practice the first template of a
                    // group is taken whenever the built-in template of that type allows it.
                    if(CanUseInScheduler(template))
                    {
                        result.Add(template);
                        break;
                    }
                }
            }

            // Finds built-in export types that have no entry in result and takes the first
            // built-in template of each. Example: if pdf and excel were picked above but no json
            // template passed, the json built-in is chosen here.
            var newBuiltinTemplates = _builtInTemplates.GroupBy(bit => bit.ExportType, bit => bit)
                .Where(bit => result.FindIndex(r => r.ExportType == bit.Key) == -1)
                .Select(bit => bit.First()).ToArray();

            foreach (var newBuiltinTemplat in newBuiltinTemplates)
            {
                // Add stores a copy with a newly assigned Id. That Id is written onto the built-in
                // list item itself, so later uses of _builtInTemplates in this instance see the
                // new Id.
                newBuiltinTemplat.Id = Add(newBuiltinTemplat);
                result.Add(newBuiltinTemplat);
            }

            return result;
        }

        /// <summary>
        /// Ignores the template's own TargetPlaces and Roles. It returns true when some built-in
        /// template of the same ExportType has the Scheduler bit and lists the Everyone role. An
        /// export type with no built-in, such as a custom one, always gets false.
        /// </summary>
        private bool CanUseInScheduler(ExportSettingTemplate exportSettingTemplate)
        {
            if (null == exportSettingTemplate)
            {
                // A null template gets an ArgumentException whose message is the parameter name.
                throw new ArgumentException("exportSettingTemplate");
            }

            foreach (var bt in _builtInTemplates.Where(bt => bt.ExportType == exportSettingTemplate.ExportType))
            {
                if ((bt.TargetPlaces & TargetPlaces.Scheduler) == TargetPlaces.Scheduler
                        && bt.Roles.Contains("Everyone"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Brings the ACL in line with template.Roles: roles newly listed get Read, and roles no
        /// longer listed get None. Roles present in both lists are left as they are. A null Roles
        /// array makes Except throw.
        /// </summary>
        private void UpdatePermission(IStorageSession session, Envelope<ExportSettingTemplateEntity> exportSettingTemplate, ExportSettingTemplate template)
        {
            // The keys of the current ACL are the roles that already hold an entry. They are
            // compared with template.Roles as plain strings, so the match is case-sensitive.
            var aclEntries = session.GetAclEntries(exportSettingTemplate);
            IEnumerable<string> oldEntries = aclEntries.Keys;
            string[] newRoles = template.Roles;

            // Except also drops duplicates. Example: with old keys {Everyone, Admin} and new roles
            // {Everyone, Sales, Sales}, Sales is granted Read once, Admin is set to None, and
            // Everyone is left alone.
            IEnumerable<string> rolesToAllowVisit = newRoles.Except(oldEntries);
            // Both Except sequences are lazy, so each is worked out over aclEntries.Keys only when
            // its loop runs.
            IEnumerable<string> rolesToDenyVisit = oldEntries.Except(newRoles);

            foreach (string role in rolesToAllowVisit)
            {
                session.ChangePermission(exportSettingTemplate, role, Operations.Read);
            }

            foreach (string role in rolesToDenyVisit)
            {
                session.ChangePermission(exportSettingTemplate, role, Operations.None);
            }
        }

        /// <summary>
        /// Writes every built-in template under its own fixed Id, so that AddExcelData can later
        /// find the excel data entry by that Id. ApplyChanges runs once per template, so the
        /// templates written before a failure stay committed.
        /// </summary>
        private void Init(bool isEnEdition)
        {
            using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
            foreach (var tmpl in _builtInTemplates)
            {
                ExportSettingTemplateEntity entity = new ExportSettingTemplateEntity();
                entity.SetData(tmpl);
                // Adding with an explicit key, unlike the keyless Add in the public method, keeps
                // the storage Id equal to the built-in Id.
                Envelope<ExportSettingTemplateEntity> env = session.Add(tmpl.Id, entity);
                UpdatePermission(session, env, tmpl);
                session.ApplyChanges();
            }
        }

        /// <summary>
        /// Adds the built-in excel data template only when no stored entry has its fixed Id, so
        /// running this step again adds nothing.
        /// </summary>
        private void AddExcelData(bool isEnEdition)
        {
            using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
            // First throws if the list has no exceldata entry. The list below has exactly one.
            var excelDataTemplate = _builtInTemplates.First(t => "exceldata" == t.ExportType);
            var added = session.Query<ExportSettingTemplateEntity>().Any(env => env.Id == excelDataTemplate.Id);
            if (!added)
            {
                ExportSettingTemplateEntity entity = new ExportSettingTemplateEntity();
                entity.SetData(excelDataTemplate);
                Envelope<ExportSettingTemplateEntity> env = session.Add(excelDataTemplate.Id, entity);
                UpdatePermission(session, env, excelDataTemplate);
                session.ApplyChanges();
            }
        }

        private void LocalizeZHExcelData()
        {
            // Renames stored exceldata templates that still carry the built-in display name.
            // Templates that a user has renamed to anything else keep their names.
            var excelDataTemplate = _builtInTemplates.First(t => "exceldata" == t.ExportType);
            using IStorageSession session = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
            // ToList loads all stored templates first, so the export-type filter that goes through
            // GetData runs on the loaded envelopes.
            var envs = session.Query<ExportSettingTemplateEntity>().ToList()
                .Where(env => "exceldata" == env.Value.GetData(env.Id).ExportType);
            foreach (var env in envs)
            {
                ExportSettingTemplate entity = env.Value.GetData(env.Id);
                // The name is matched against the built-in ExportName with an ordinal,
                // case-insensitive comparison, so a stored name with different letter case is
                // renamed too.
                if (entity.ExportName.Equals(excelDataTemplate.ExportName, StringComparison.OrdinalIgnoreCase))
                {
                    // Sets a fixed localized display name. The Id and the other settings are left
                    // unchanged.
                    entity.ExportName = "Excel(数据)";
                    env.Value.SetData(entity);
                    session.Update(env, null, null, false);
                }
            }
            // Runs even when nothing matched. The updates made in the loop are committed together
            // here.
            session.ApplyChanges();
        }

        /// <summary>
        /// Holds the ten built-in templates: pdf, excel, docx, csv, html, image, json, txt, xml and
        /// exceldata. Each has a fixed Id, an Index from 0 to 9, TargetPlaces.All, empty
        /// ExportSettings and the single role Everyone. Every AllowedSettings map ends with
        /// FilenameTemplate and AddTimestamp. CanUseInScheduler tests Roles for Everyone, and
        /// GetMigration and the migration steps read or store these instances directly.
        /// </summary>
        private readonly IEnumerable<ExportSettingTemplate> _builtInTemplates = new List<ExportSettingTemplate>()
        {
            new ExportSettingTemplate()
            {
                // This fixed Id and the others in the list become storage keys in Init and
                // AddExcelData. Changing one would make AddExcelData's existence check miss an
                // entry already stored under the old Id.
                Id = "b2f52743-2513-41e3-9cf9-6edf481a1a5d",
                ExportType = "pdf",
                ExportName = "PDF",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 0,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "Version", true },
                    { "EmbedFonts", true },
                    { "NeverEmbedFonts", true },
                    { "PrintOnOpen", true },
                    { "Title", true },
                    { "Author", true },
                    { "Subject", true },
                    { "Keywords", true },
                    { "Application", true },
                    { "Permissions", true },
                    { "Use128Bit", true },
                    { "HideToolbar", true },
                    { "HideMenubar", true },
                    { "HideWindowUI", true },
                    { "FitWindow", true },
                    { "CenterWindow", true },
                    { "DisplayTitle", true },
                    { "DisplayMode", true },
                    { "DuplexMode", true },
                    { "NumberOfCopies", true },
                    { "ImageInterpolation", true },
                    { "PaperSourceByPageSize", true },
                    { "PrintPageRange", true },
                    { "IsPaginated", true },
                    { "PrintLayoutMode", true },
                    { "SizeToFit", true },
                    { "StartPage", true },
                    { "EndPage", true },
                    { "WatermarkAngle", true },
                    { "WatermarkColor", true },
                    { "WatermarkTitle", true },
                    { "WatermarkFontFamily", true },
                    { "WatermarkFontSize", true },
                    { "WatermarkFontBold", true },
                    { "WatermarkFontItalic", true },
                    { "WatermarkFontStrikeout", true },
                    { "WatermarkFontUnderline", true },
                    { "Encrypt", true },
                    { "OwnerPassword", true },
                    { "UserPassword", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "e5ec3255-8d8d-4ef9-9656-6e44149ae673",
                ExportType = "excel",
                ExportName = "Excel",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 1,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "UseCompression", true },
                    { "FileFormat", true },
                    { "OutputFormat", true },
                    { "EnableToggles", true },
                    { "Pagination", true },
                    { "UseDefaultPalette", true },
                    { "MultiSheet", true },
                    { "SheetName", true },
                    { "ProtectedBy", true },
                    { "WritePassword", true },
                    { "ReadOnlyRecommended", true },
                    { "Orientation", true },
                    { "PaperSize", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "c4287c56-67b3-4c74-9519-44b94b366dec",
                ExportType = "docx",
                ExportName = "Word",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 2,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "Title", true },
                    { "Author", true },
                    { "DpiX", true },
                    { "DpiY", true },
                    { "DocumentCompatibilityVersion", true },
                    { "TOCAutoUpdate", true },
                    { "CompanyName", true },
                    { "WritePassword", true },
                    { "Password", true },
                    { "ReadOnlyRecommended", true },
                    { "Orientation", true },
                    { "PaperSize", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "52fc402d-ddaa-4f45-aab3-42b0fdd7bf9f",
                ExportType = "csv",
                ExportName = "CSV",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 3,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "Encoding", true },
                    { "NoHeader", true },
                    { "ColumnsDelimiter", true },
                    { "RowsDelimiter", true },
                    { "QuotationSymbol", true },
                    { "Extension", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "3988adcf-2529-406b-aa20-7f1b6a693ac4",
                ExportType = "html",
                ExportName = "HTML",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 4,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "EmbedImages", true },
                    { "Fragment", true },
                    { "StyleStream", true },
                    { "OutputTOC", true },
                    { "RenderMode", true },
                    { "RenderingEngine", true },
                    { "LinkTarget", true },
                    { "EndPage", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "ada2e571-59ac-4d70-a2bb-a5b9107eca53",
                ExportType = "image",
                ExportName = "Image",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 5,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "ImageType", true },
                    { "Pagination", true },
                    { "DpiX", true },
                    { "DpiY", true },
                    { "Quality", true },
                    { "Dither", true },
                    { "PrintLayoutMode", true },
                    { "SizeToFit", true },
                    { "StartPage", true },
                    { "EndPage", true },
                    { "WatermarkAngle", true },
                    { "WatermarkColor", true },
                    { "WatermarkTitle", true },
                    { "WatermarkFontFamily", true },
                    { "WatermarkFontSize", true },
                    { "WatermarkFontBold", true },
                    { "WatermarkFontItalic", true },
                    { "WatermarkFontStrikeout", true },
                    { "WatermarkFontUnderline", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "e7a3b582-bdd8-485d-879b-9a74dc69bc9b",
                ExportType = "json",
                ExportName = "JSON",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 6,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "Formatted", true },
                    { "QuotePropertyNames", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "71460a04-8db6-4934-b6d2-60981e6f3e6d",
                ExportType = "txt",
                ExportName = "TXT",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 7,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "CharWidthInTwips", true },
                    { "CharHeightInTwips", true },
                    { "HorizontalPaddings", true },
                    { "LineEnding", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "3d66191a-739b-4874-b45f-fc5bb62b3e01",
                ExportType = "xml",
                ExportName = "XML",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 8,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "Formatted", true },
                    { "WriteEmptyAttributes", true },
                    { "OutputHiddenMatrixMembers", true },
                    { "OutputTextboxConstantValues", true },
                    { "DefaultDateFormat", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            },
            new ExportSettingTemplate()
            {
                Id = "af431629-ca4e-4a7c-8d22-db15ecbc4105",
                ExportType = "exceldata",
                ExportName = "Excel Data",
                TargetPlaces = TargetPlaces.All,
                ExportSettings = new Dictionary<string, object>(),
                Index = 9,
                AllowedSettings = new Dictionary<string, bool>()
                {
                    { "FileFormat", true },
                    { "OpenXmlStandard", true },
                    { "UseCompression", true },
                    { "RightToLeft", true },
                    { "AllowImages", true },
                    { "AutoRowsHeight", true },
                    { "Encoding", true },
                    { "NoHeader", true },
                    { "ColumnsDelimiter", true },
                    { "RowsDelimiter", true },
                    { "QuotationSymbol", true },
                    { "FilenameTemplate", true },
                    { "AddTimestamp", true }
                },
                Roles = new string[] { "Everyone" }
            }
        };
    }
}
