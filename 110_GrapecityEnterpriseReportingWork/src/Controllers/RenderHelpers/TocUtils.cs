using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers
{
    internal static class TocUtils
    {

        /// <summary>
        /// Wraps the recursively extracted bookmark tree in a "$root" object with an empty id and
        /// writes it to the caller's stream as JSON.
        /// </summary>
        internal static void SaveTocJson(IMetadataDictionaryEntry bookmarks, Stream stream)
        {
            var obj = new { name = "$root", id = "", bookmarks = ExtractBookmarks(bookmarks).ToArray() };
            using var writer = new Utf8JsonWriter(stream);
            System.Text.Json.JsonSerializer.Serialize(writer, obj);
        }

        private static IEnumerable<object> ExtractBookmarks(IMetadataDictionaryEntry tocEntry)
        {
            // An entry that is not a dictionary yields no children, which ends the recursion.
            if (tocEntry is IMetadataDictionary tocEnumerator)
            {
                foreach (var entry in tocEnumerator)
                {
                    // An entry without a layout area is dropped together with its whole subtree.
                    if (entry.LayoutArea != null)
                    {
                        var bookmarks = ExtractBookmarks(entry).ToArray();
                        // leaf is true when no child passed the layout-area filter.
                        yield return new { name = entry.Name, id = entry.ID, pageNumber = entry.LayoutArea.Page.PageNumber, bookmarks, leaf = bookmarks.Length == 0 };
                    }
                }
            }
        }

    }
}
