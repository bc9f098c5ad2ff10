/*
 * Runs one-off storage migrations, each in its own session opened as the local admin and committed
 * with ApplyChanges. One migration renames the lowercase "everyone" role to "Everyone" in export
 * setting template ACLs and role lists. Another inserts a viewer command into the "Commands" array
 * of report metadata, placed after its predecessor in a fixed master order and guarded by a plugin
 * meta flag so it runs once. A third resets the user functions to one empty Visual Basic entry and
 * one empty C# entry.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    internal class MigrateData
    {
        public static void BuildInTemplateRoleMigration(IStorageSessionFactory sessionFactory)
        {
            using(var s = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var templates = s.Query<Collections.ExportSettingTemplateEntity>();
                // The query is materialized first, so that the later permission changes and
                // updates do not run while it is still being enumerated.
                foreach (var templateEntity in templates.ToList())
                {
                    var roleAcl = s.GetAclEntries<Collections.ExportSettingTemplateEntity>( templateEntity.Id);
                    Operations operations;
                    // The operations granted to "everyone" are moved to "Everyone". The lowercase
                    // entry is set to None, then the same operations are granted to the
                    // capitalised name.
                    if (roleAcl.TryGetValue("Everyone".ToLower(), out operations))
                    {
                        s.ChangePermission<Collections.ExportSettingTemplateEntity>(templateEntity, "Everyone".ToLower(), Operations.None);
                        s.ChangePermission<Collections.ExportSettingTemplateEntity>(templateEntity, "Everyone", operations);
                    }

                    var template = templateEntity.Value.GetData(templateEntity.Id);
                    if (template.Roles.Contains("Everyone".ToLower()))
                    {
                        // Only an exact match is replaced. For example, ["everyone","Admin"]
                        // becomes ["Everyone","Admin"], while "EVERYONE" would be left as it is.
                        template.Roles = template.Roles.Select(role => string.Equals(role, "Everyone".ToLower()) ? "Everyone" : role).ToArray();
                        templateEntity.Value.SetData(template);
                        s.Update(templateEntity);
                    }
                }
                // All templates are committed together after the loop.
                s.ApplyChanges();
            }
        }

        /// <summary>
        /// This master order decides where InsertViewerCommandInOrder places a new command.
        /// </summary>
        private static readonly string[] _allViewerCommands = new string[] {"$navigation", "$refresh", "$refreshcache", "$history",  "$mousemode", "$zoom", "$fullscreen",
            "$print", "$email", "$singlepagemode", "$continuousmode", "$galleymode", "$filters", "$search", "$pdf", "$excel", "$exceldata", "$docx",
            "$image", "$html", "$csv", "$json", "$txt", "$xml" };

        /// <summary>
        /// Only the command's direct predecessor in the master list is checked. For example,
        /// ["$navigation","$zoom","$print"] plus "$fullscreen" (predecessor "$zoom", at position 1)
        /// gives ["$navigation","$zoom","$fullscreen","$print"]. If the predecessor is absent, or
        /// the command is unknown, the command is appended at the end.
        /// </summary>
        private static void InsertViewerCommandInOrder(List<string> commands, string command, Microsoft.Extensions.Logging.ILogger<ReportingPlugin> logger)
        {
            int allCommandsIndex = Array.FindIndex(_allViewerCommands, x => x.Equals(command, StringComparison.InvariantCultureIgnoreCase));
            if (allCommandsIndex < 0)
            {
                logger.LogError(command + " is not found. allViewerCommands is not complete");
                commands.Add(command);
                return;
            }
            if (allCommandsIndex == 0)
            {
                commands.Insert(0, command);
                return;
            }

            string prevCommand = _allViewerCommands[allCommandsIndex - 1];
            var prevCommandIndex = commands.FindIndex(x => x.Equals(prevCommand, StringComparison.InvariantCultureIgnoreCase));
            if (prevCommandIndex < 0)
            {
                commands.Add(command);
                return;
            }
            commands.Insert(prevCommandIndex + 1, command);
        }

        public static void AddViewerCommand(string command, IStorageSessionFactory sessionFactory, IEnumerable<string> documentTypes, Microsoft.Extensions.Logging.ILogger<ReportingPlugin> logger)
        {
            using (var s = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Type and non-empty Meta are filtered in the query. The results are then
                // materialized, and only those whose Meta JSON has a "Commands" key are kept.
                var reports = s.Query<Server.Storage.Document>().Where(d => documentTypes.Contains(d.Value.DocumentType) && !string.IsNullOrEmpty(d.Value.Meta)).ToList().
                              Where(d => JsonNode.Parse(d.Value.Meta).AsObject().ContainsKey("Commands")).ToList();
                foreach (var reportEntity in reports)
                {
                    try
                    {
                        JsonObject reportObj = JsonNode.Parse(reportEntity.Value.Meta).AsObject();
                        var commands = reportObj["Commands"].AsArray().Select(x => x.GetValue<string>()).ToList();
                        // Reports that already hold the command, in any letter case, are skipped,
                        // so running this again changes nothing.
                        if (commands.FindIndex(x => x.Equals(command, StringComparison.InvariantCultureIgnoreCase)) < 0)
                        {
                            // Removing and re-adding the key makes "Commands" the last property of
                            // the Meta object.
                            reportObj.Remove("Commands");
                            InsertViewerCommandInOrder(commands, command, logger);
                            reportObj.Add("Commands", new JsonArray(commands.Select(x => JsonValue.Create(x)).ToArray()));
                            reportEntity.Value.Meta = reportObj.ToString();
                            // The stored document's comment is reused as the update comment.
                            var doc = s.Get<Server.Storage.Document>(reportEntity.Id, reportEntity.Version);
                            s.Update(reportEntity, updateComment: doc.Comment);
                            // Each report is committed on its own, so a failure is logged and the
                            // loop goes on with the next report.
                            s.ApplyChanges();
                        }
                    }
                    catch (Exception ex)
                    { logger.LogError(ex.Message); }
                }
            }
        }

        public static void MigrateViewerCommand(string command, string migrationKey, Server.Services.IPluginMeta<ReportingPlugin> pluginMeta,
            IStorageSessionFactory sessionFactory, IEnumerable<string> documentTypes, Microsoft.Extensions.Logging.ILogger<ReportingPlugin> logger)
        {
            string migState;
            // The migration counts as done only if the stored value parses as the boolean true.
            // For example, a missing value or "false" lets it run, and "True" skips it.
            var migrationState = pluginMeta.TryGet(migrationKey, out migState) && migState != null && bool.TryParse(migState, out var migStateBool) && migStateBool;
            if (!migrationState)
            {
                AddViewerCommand(command, sessionFactory, documentTypes, logger);
                // The flag is set even if some reports failed, because AddViewerCommand logs those
                // failures and does not rethrow them.
                pluginMeta.AddOrUpdate(migrationKey, "True");
                logger.LogInformation(migrationKey);
            }
        }

        public static void InitUserFunctionsMigration(IStorageSessionFactory sessionFactory)
        {
            using (var s = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // The ids are collected before deleting, so the query is not enumerated while
                // entities are being removed.
                var ufIdList = s.Query<Collections.UserFunctionEntity>().Select(env => env.Id).ToArray();
                foreach (var ufId in ufIdList)
                {
                    s.Delete<Collections.UserFunctionEntity>(ufId);
                }

                // Each language starts with empty source code and no documentation, and both
                // entries are committed together with the deletions.
                var vbUserFunctionEntity = new Collections.UserFunctionEntity();
                vbUserFunctionEntity.SetData(new Collections.UserFunction { Language = Collections.Language.VisualBasic, SourceCode = "", Descriptions = new Collections.UserFunctionDocumentation[0] });
                s.Add(vbUserFunctionEntity);

                var csUserFunctionEntity = new Collections.UserFunctionEntity();
                csUserFunctionEntity.SetData(new Collections.UserFunction { Language = Collections.Language.CSharp, SourceCode = "", Descriptions = new Collections.UserFunctionDocumentation[0] });
                s.Add(csUserFunctionEntity);

                s.ApplyChanges();
            }
        }
    }
}
