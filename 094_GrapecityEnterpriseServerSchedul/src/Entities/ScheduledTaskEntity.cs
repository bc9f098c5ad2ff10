using System.Text;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Scheduler.Entities
{
    /// <summary>
    /// Stored scheduled task: the task data as JSON, the document id beside it for queries.
    /// </summary>
    public class ScheduledTaskEntity
    {
        [Mapped]
        private byte[] Data;

        public string DocumentId { get; set; }

        public ScheduledTaskInfoDTO GetData()
        {
            if (Data == null || Data.Length == 0)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<ScheduledTaskInfoDTO>(Encoding.UTF8.GetString(Data));
        }

        public void SetData(ScheduledTaskInfoDTO data)
        {
            if (data == null)
            {
                Data = null;
                DocumentId = null;
                return;
            }
            DocumentId = data.DocumentId;
            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        }
    }
}
