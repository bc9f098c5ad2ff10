using Grapecity.Enterprise.Server.Scheduler.Models;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Scheduler.Services
{
    /// <summary>
    /// Email template operation service interface.
    /// </summary>
    public interface IScheduleTemplateOperationService
    {
        /// <summary>
        /// Add new email template.
        /// </summary>
        /// <param name="template">Email template</param>
        /// <returns>Added email template</returns>
        public ScheduleTemplateViewModel AddScheduleTemplate(ScheduleTemplateViewModel template);

        /// <summary>
        /// Update email template.
        /// </summary>
        /// <param name="template">Email template</param>
        /// <param name="updateScheduleCascade">Whether to udpate schedules cascade</param>
        /// <returns>Updated email template and update schedule error</returns>
        public Task<(ScheduleTemplateViewModel, string)> UpdateScheduleTemplate(ScheduleTemplateViewModel template, bool updateScheduleCascade);

        /// <summary>
        /// Remove email template.
        /// </summary>
        /// <param name="id">Email template id</param>
        /// <returns>Removed template id</returns>
        public string RemoveScheduleTemplate(string id);

        /// <summary>
        /// Get email templates.
        /// </summary>
        /// <param name="documentType">Document type</param>
        /// <returns>list of email templates</returns>
        public ScheduleTemplateViewModel[] GetScheduleTemplates(string documentType);

        /// <summary>
        /// Load system email templates.
        /// </summary>
        /// <param name="configuration">Application configuration</param>
        public void LoadSystemScheduleTemplates(IConfiguration configuration);

        /// <summary>
        /// Clear email templates.
        /// </summary>
        public void ClearScheduleTemplates();
    }
}
