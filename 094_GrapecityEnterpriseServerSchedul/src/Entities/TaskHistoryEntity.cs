using System.Text;
using Grapecity.Enterprise.Server.Scheduler.Contracts;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Scheduler.Entities
{
    /// <summary>
    /// One recorded run of a scheduled task.
    /// </summary>
    public class TaskHistoryEntity
    {
        [Mapped]
        private byte[] Data;

        public string TaskId { get; set; }

        public TaskHistoryDTO GetData()
        {
            if (Data == null || Data.Length == 0)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<TaskHistoryDTO>(Encoding.UTF8.GetString(Data));
        }

        public void SetData(TaskHistoryDTO data)
        {
            Data = data == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        }
    }
}
