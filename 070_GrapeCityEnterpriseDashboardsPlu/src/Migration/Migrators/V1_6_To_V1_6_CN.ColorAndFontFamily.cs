/*
 * Writes color and font family settings into JSON objects during migration.
 * ConvertRichEditorFontFamily maps a stored rich-editor font token to a font-family fallback list.
 * AssocColorAndFontFamilyByProps applies one color and font-family pair to each given path through
 * AssocColorAndFontFamily.
 */
using System.Security.Cryptography;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        private string ConvertRichEditorFontFamily(dynamic font) {
            var value = (string)font.Value;
            if (value == "mingStyle")
            {
                return "'times new roman', 'ヒラギノ明朝 pro w3', 'hiragino mincho pro', hiraminpron-w3, hgs明朝e, 'ｍｓ ｐ明朝', 'ms pmincho', serif";
            }
            else if (value == "gothic")
            {
                return "'ヒラギノ角ゴ pro w3', 'hiragino kaku gothic pro', メイリオ, meiryo, 'ｍｓ ｐゴシック', 'ms pgothic', osaka, sans-serif";
            }
            // Any other value gives an empty string, not null, so a fontFamily still gets written
            // if the result is passed on.
            return "";
        }

        private void AssocColorAndFontFamily(dynamic parent, string path, dynamic color, dynamic fontFamily)
        {
            // A null argument is skipped, so this method leaves that property untouched.
            if (color != null)
            {
                // For path "title.style" the key becomes "title.style.color".
                JsonHelper.AssocPath(parent, path + ".color", color);
            }
            if (fontFamily != null)
            {
                JsonHelper.AssocPath(parent, path + ".fontFamily", fontFamily);
            }
        }

        private void AssocColorAndFontFamilyByProps(dynamic target, string[] paths, dynamic color, dynamic fontFamily)
        {
            // An empty paths array writes nothing.
            foreach (var path in paths)
            {
                AssocColorAndFontFamily(target, path, color, fontFamily);
            }
        }
    }
}
