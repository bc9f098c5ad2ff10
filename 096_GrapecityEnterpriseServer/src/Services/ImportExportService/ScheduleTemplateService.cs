/*
 * Moves schedule templates between storage and an import/export pipeline built on ResourceService.
 * Templates are read from the storage session and cached in a list, and import uses that cache for
 * name checks. Listing turns each template into a Setting carrying its document type, description,
 * trigger and delivery info. Export writes a template's stored bytes, read through a compiled
 * accessor on a non-public field, to the output stream. Import deserializes a template, clears its
 * roles, remaps a report's export format through the given ID mappings, and adds it through the
 * template operation service.
 */
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Models;
using Grapecity.Enterprise.Server.Scheduler.Services;
using GrapeCity.Enterprise.Storage.Facade;
using IdentityModel;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Scheduler;
using static Grapecity.Enterprise.Server.Scheduler.SchedulerConstants;
using System.IO;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    class ScheduleTemplateService : ResourceService
    {
        /// <summary>
        /// Cache filled by InitImportResource and read by CheckExist, so InitImportResource has to
        /// run first.
        /// </summary>
        List<ScheduleTemplateViewModel> templates = new List<ScheduleTemplateViewModel>();

        /// <summary>
        /// Type key of this resource.
        /// </summary>
        public override string Type => "sys-st";

        // No associate types: the export template resource service (ExportTemplateService) is not in this build.

        public override Task InitImportResource(IStorageSession session, IServiceProvider serviceProvider, CancellationToken token)
        {
            // Loads only while the cache is empty, so later calls reuse the first load; an empty
            // store is queried again on each call.
            if (templates.Any() == false)
            {
                templates = GetTemplate(session);
            }
            return Task.CompletedTask;
        }

        public override bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            // Exact, case-sensitive name match against the cache; templates added after the cache
            // was loaded are not seen.
            return templates.Any(t => t.Name == setting.Name);
        }

        public override Task<SettingExportResult> ExportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Setting setting, CancellationToken token)
        {
            // Looks up the stored entity by the setting's Id.
            var scheduleTemplate = session.Query<ScheduleTemplate>().Where(p => p.Id == setting.Id).FirstOrDefault();

            //导出数据
            var bs = getData.Value(scheduleTemplate.Value);
            // The field's bytes are written unchanged.
            writeStream.Write(bs, 0, bs.Length);
            return Task.FromResult(CreateExportResult(true));
        }

        public override IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string[] filters)
        {
            // A null or empty filter returns every template; otherwise only templates whose Id is
            // listed. This reads fresh from the session, not from the cache.
            return GetTemplate(session).Where(p=> filters == null || filters.Length == 0 || filters.Contains(p.Id))
                .Select(p =>
                {
                    var s = CreateSetting(p.Id, p.Name, true);
                    // DocumentType and Description are the keys ValidateCore requires.
                    s.Items.Add("DocumentType", p.DocumentType);
                    s.Items.Add("Description", p.Description);
                    s.Items.Add("TriggerInfo", p.TriggerInfo);
                    s.Items.Add("DeliveryInfo", p.DeliveryInfo);
                    return s;
                });
        }

        public override Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            var st = readStream.Deserialize<ScheduleTemplateViewModel>();
            // Roles from the source are dropped, so the imported template has none.
            if(st.Roles != null && st.Roles.Any())
            {
                st.Roles = new string[] { };
            }
            if(st.DocumentType == "report")
            {
                // An empty or missing format skips the check and the import goes ahead.
                if(string.IsNullOrEmpty(st.DeliveryInfo?.ExportInfo?.Format) == false)
                {
                    var exportFormatExist = true;
                    // The user-choice value, in any letter case, needs no mapping.
                    if("allow-user-to-choose".Equals(st.DeliveryInfo?.ExportInfo?.Format, StringComparison.InvariantCultureIgnoreCase))
                    {
                        exportFormatExist = false;
                    }
                    else if(mappings != null && mappings.Any())
                    {
                        // Example: a mapping with OriginalId "x" and CurrentId "y" turns format
                        // "x" into "y".
                        var format = mappings.FirstOrDefault(p=>p.OriginalId == st.DeliveryInfo?.ExportInfo?.Format);
                        if(format != null)
                        {
                            st.DeliveryInfo.ExportInfo.Format = format.CurrentId;
                            exportFormatExist =false;
                        }
                    }
                    // Still true when the format is neither the user-choice value nor mapped; the
                    // import fails with code 1 and nothing is added.
                    if (exportFormatExist)
                    {
                        return Task.FromResult(CreateImportResult(false, ErrorCodes.ExportFormatNotFound));
                    }
                }
            }

            var srv = serviceProvider.GetRequiredService<IScheduleTemplateOperationService>();
            srv.AddScheduleTemplate(st);

            return Task.FromResult(CreateImportResult(true));
        }

        protected override bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            // Only these two keys are required; TriggerInfo and DeliveryInfo are not checked.
            return setting.Items.ContainsKey("DocumentType") && setting.Items.ContainsKey("Description");
        }

        private static class ErrorCodes
        {
            public const int ExportFormatNotFound = 1;
        }

        /// <summary>
        /// Built and compiled once on first use, then reused for every export.
        /// </summary>
        private static readonly Lazy<Func<ScheduleTemplate, byte[]>> getData = new Lazy<Func<ScheduleTemplate, byte[]>>(() =>
        {
            var field = typeof(ScheduleTemplate).GetField("Data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var p = Expression.Parameter(typeof(ScheduleTemplate));
            var propertyExpression = Expression.MakeMemberAccess(p, field);
            return Expression.Lambda<Func<ScheduleTemplate, byte[]>>(propertyExpression, p).Compile();
        });

        private List<ScheduleTemplateViewModel> GetTemplate(IStorageSession session)
        {
            // Only Value and Id are projected; GetData turns each stored value into a view model
            // using its Id.
            return session.Query<ScheduleTemplate>().Select(env => new
            {
                env.Value,
                env.Id
            }).Select(s => s.Value.GetData(s.Id)).ToList();
        }
    }
}
