using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// A language resource as the editor posts it: the language names and rows of key plus one
    /// value per language. Stored as the CSV that LanguageResource writes.
    /// </summary>
    public class LanguageResourceViewModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public List<string> tagIds { get; set; }
        public List<string> Languages { get; set; }
        public List<List<string>> Data { get; set; }

        public void ToAttachmentStream(Stream stream)
        {
            var resource = new LanguageResource();
            for (var i = 0; i < Languages.Count; i++)
            {
                var column = i + 1;
                resource.languagesList.Add(new Plugin.Languages
                {
                    Name = Languages[i],
                    Values = Data.Select(row => new LanguageValue { Key = row[0], Value = row[column] }).ToList()
                });
            }
            resource.WriteStream(stream);
        }
    }
}
