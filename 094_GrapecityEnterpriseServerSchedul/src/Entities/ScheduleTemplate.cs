using System.Text;
using Grapecity.Enterprise.Server.Scheduler.Models;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Scheduler.Entities
{
    /// <summary>
    /// Stored schedule template; its view model as JSON in the non-public Data field (export reads the raw bytes).
    /// </summary>
    public class ScheduleTemplate
    {
        [Mapped]
        private byte[] Data;

        public ScheduleTemplateViewModel GetData(string id)
        {
            if (Data == null || Data.Length == 0)
            {
                return null;
            }
            var template = JsonConvert.DeserializeObject<ScheduleTemplateViewModel>(Encoding.UTF8.GetString(Data));
            template.Id = id;
            return template;
        }

        public void SetData(ScheduleTemplateViewModel template)
        {
            if (template == null)
            {
                Data = null;
                return;
            }
            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(template));
        }
    }
}
