/*
 * Links a language and a file extension to a display text. All three columns carry Index(false),
 * and the full constructor sets them in that order.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    public class DocExtLocale
    {
        [Index(false)]
        public string Lng { get; set; }

        [Index(false)]
        public string Ext { get; set; }

        [Index(false)]
        public string Text { get; set; }

        public DocExtLocale()
        {
        }
        
        public DocExtLocale(string lng, string ext, string text)
        {
            Lng = lng;
            Ext = ext;
            Text = text;
        }
    }
}
