using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// A floor plan document: its JSON content is Info, stored as the attachment.
    /// </summary>
    public class FloorPlanViewModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public object Info { get; set; }

        public Stream ToAttachmentStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Info)));
        }
    }
}
