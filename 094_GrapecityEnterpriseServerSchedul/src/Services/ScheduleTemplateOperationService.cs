using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.Models;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Scheduler.Services
{
    /// <summary>
    /// Schedule templates kept in storage.
    /// </summary>
    public class ScheduleTemplateOperationService : IScheduleTemplateOperationService
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IServiceProvider _serviceProvider;

        public ScheduleTemplateOperationService(IStorageSessionFactory sessionFactory, IServiceProvider serviceProvider)
        {
            _sessionFactory = sessionFactory;
            _serviceProvider = serviceProvider;
        }

        public ScheduleTemplateViewModel AddScheduleTemplate(ScheduleTemplateViewModel template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var entity = new ScheduleTemplate();
            entity.SetData(template);
            var added = session.Add(entity);
            session.ApplyChanges();
            return added.Value.GetData(added.Id);
        }

        /// <summary>
        /// With updateScheduleCascade, the schedules made from the template take its trigger and delivery
        /// and are rescheduled; failures are returned as the error text, the template stays updated.
        /// </summary>
        public async Task<(ScheduleTemplateViewModel, string)> UpdateScheduleTemplate(ScheduleTemplateViewModel template, bool updateScheduleCascade)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var envelope = session.Query<ScheduleTemplate>().FirstOrDefault(t => t.Id == template.Id);
            if (envelope == null)
            {
                throw new InvalidOperationException($"Schedule template <{template.Id}> doesn't exist.");
            }
            envelope.Value.SetData(template);
            session.Update(envelope);
            session.ApplyChanges();

            string error = null;
            if (updateScheduleCascade)
            {
                var errors = new List<string>();
                var executionService = _serviceProvider.GetRequiredService<TaskExecutionService>();
                var tasks = session.Query<ScheduledTaskEntity>().ToList()
                    .Where(t => t.Value.GetData()?.TemplateId == template.Id);
                foreach (var task in tasks)
                {
                    var dto = task.Value.GetData();
                    if (template.TriggerInfo != null)
                    {
                        dto.Trigger = template.TriggerInfo;
                    }
                    if (template.DeliveryInfo?.DeployTo != null)
                    {
                        dto.DeployTo = template.DeliveryInfo.DeployTo;
                    }
                    var taskInfo = dto.ValidInstance();
                    if (taskInfo == null)
                    {
                        errors.Add($"Task <{task.Id}> invalid.");
                        continue;
                    }
                    try
                    {
                        await TaskStoreSyncAdapter.UpdateTask(task.Id, taskInfo, session, executionService);
                    }
                    catch (Exception ex)
                    {
                        errors.Add($"Task <{task.Id}>: {ex.Message}");
                    }
                }
                session.ApplyChanges();
                error = errors.Any() ? string.Join(Environment.NewLine, errors) : null;
            }
            return (envelope.Value.GetData(envelope.Id), error);
        }

        public string RemoveScheduleTemplate(string id)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var removed = session.Delete<ScheduleTemplate>(id);
            session.ApplyChanges();
            return removed.Id;
        }

        /// <summary>
        /// Templates of one document type; all of them for an empty type.
        /// </summary>
        public ScheduleTemplateViewModel[] GetScheduleTemplates(string documentType)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return session.Query<ScheduleTemplate>().ToList()
                .Select(t => t.Value.GetData(t.Id))
                .Where(t => t != null && (string.IsNullOrEmpty(documentType) || t.DocumentType == documentType))
                .ToArray();
        }

        /// <summary>
        /// Adds the templates of the configuration section that are not stored yet (by name and document type).
        /// </summary>
        public void LoadSystemScheduleTemplates(IConfiguration configuration)
        {
            var templates = configuration.GetSection(SchedulerConstants.SystemScheduleTemplatesSection).Get<ScheduleTemplateViewModel[]>();
            if (templates == null || templates.Length == 0)
            {
                return;
            }
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var existing = session.Query<ScheduleTemplate>().ToList().Select(t => t.Value.GetData(t.Id)).Where(t => t != null).Select(t => (t.Name, t.DocumentType)).ToList();
            foreach (var template in templates.Where(t => !existing.Contains((t.Name, t.DocumentType))))
            {
                template.IsSystem = true;
                var entity = new ScheduleTemplate();
                entity.SetData(template);
                session.Add(entity);
            }
            session.ApplyChanges();
        }

        public void ClearScheduleTemplates()
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            foreach (var id in session.Query<ScheduleTemplate>().Select(t => t.Id).ToList())
            {
                session.Delete<ScheduleTemplate>(id);
            }
            session.ApplyChanges();
        }
    }
}
