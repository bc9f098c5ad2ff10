/*
 * Migration helpers that move font weight and font style properties of a JSON object under nested
 * TextStyle paths, and turn a numeric font family code into a font-family string. The renames are
 * collected first and then applied to the same parent object.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Reflection.Emit;
using Entity = Newtonsoft.Json.Linq.JObject;
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 用于处理国内定制版本迁移
    /// </summary>
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        /// <summary>
        /// Example: a property named titleFontWeight is moved to titleTextStyle.fontWeight by
        /// RemoveOldAndAddNew. A null parent is left as it is.
        /// </summary>
        private void PutFontWeightAndFontStyleInObj(dynamic parent)
        {
            List<dynamic> item = new List<dynamic>();
            if (!JsonHelper.IsNull(parent))
            {
                foreach (JProperty prop in parent.Properties())
                {
                    var name = prop.Name;
                    if ((name.EndsWith("FontWeight", true,null)) || (name.EndsWith("FontStyle", true,null)))
                        item.Add(new
                        {
                            oldName = name,
                            newName = name.EndsWith("FontWeight") ? name.Replace("FontWeight", "TextStyle.fontWeight") : name.Replace("FontStyle", "TextStyle.fontStyle") 
                        });
                }
                // The renames run after the scan so that the parent's properties are not changed
                // while they are being enumerated.
                foreach (var stW in item)
                {
                    RemoveOldAndAddNew(stW.oldName, parent, stW.newName, null);
                    if (stW.oldName?.EndsWith("FontWeight") == true && JsonHelper.GetPropertyValue(parent, stW.newName) == "Lighter")
                    {
                        // Preserve the semantics of the old setting "Lighter", which is actually "300".
                        JsonHelper.AssocPath(parent, stW.newName, "Light");
                    }
                }
            }
        }
        private string ConvertNumberFontFamily(dynamic fontFamily)
        {
            if (fontFamily == null) return null;
            // Reads the numeric code from the token's Value. Codes 2 and 3 give fixed font-family
            // lists, and any other code gives the same result as code 1.
            switch ((int)fontFamily.Value)
            {
                case 1: return "";
                case 2: return "'ヒラギノ角ゴ pro w3', 'hiragino kaku gothic pro', メイリオ, meiryo, 'ｍｓ ｐゴシック', 'ms pgothic', osaka, sans-serif";
                case 3: return "'times new roman', 'ヒラギノ明朝 pro w3', 'hiragino mincho pro', hiraminpron-w3, hgs明朝e, 'ｍｓ ｐ明朝', 'ms pmincho', serif";
                default: return "";
            }
        }
    }
}
