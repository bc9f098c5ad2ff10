/*
 * Links a language and a document type to a display text. All three columns carry Index(false),
 * and the full constructor sets them in that order.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    public class DocTypeLocale
    {
        [Index(false)]
        public string Lng { get; set; }

        [Index(false)]
        public string Type { get; set; }

        [Index(false)]
        public string Text { get; set; }

        public DocTypeLocale()
        {
        }

        public DocTypeLocale(string lng, string type, string text)
        {
            Lng = lng;
            Type = type;
            Text = text;
        }
    }
}
