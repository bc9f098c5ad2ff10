using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;
using Belrovan.SharedResources.Plugin.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// A map hierarchy document: a tree of regions, each pointing at a geoJson document. Stored in
    /// the built-in hierarchies' form {"type":"Hierarchy","content":{...}}.
    /// </summary>
    public class HierarchyViewModel
    {
        public string Id { get; set; }

        [Required]
        public string Title { get; set; }

        public string Comment { get; set; }

        [Required]
        public HierarchyNode Content { get; set; }

        public Stream ToAttachmentStream()
        {
            var json = JsonConvert.SerializeObject(new HierarchyModel { Type = "Hierarchy", Content = Content },
                new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }
    }
}
