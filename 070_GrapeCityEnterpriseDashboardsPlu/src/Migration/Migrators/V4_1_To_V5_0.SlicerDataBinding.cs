/*
 * Converts a slicer scenario's content.dataBinding to the 5.0 layout, working on the binding
 * object in place and returning nothing. Each given column name becomes a value entry with
 * valueType 1. For tree and combo box slicers these entries go under a single "multi-dimensions"
 * group in pivotSetting; for any other slicer type they go directly under pivotSetting.columns.
 * The old columnNames key is then dropped.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 仪表板迁移器 - 4.1~5.0
    /// </summary>
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        #region 私有方法

        /// <summary>
        /// 填充数据绑定
        /// </summary>
        private void generateDataBinding(
            dynamic scenario,
            dynamic columnNames,
            dynamic slicerType
        )
        {
            dynamic dataBinding = JsonHelper.GetPropertyValue(scenario,"content.dataBinding");

            JsonHelper.AssocPath(dataBinding, "filters", new JArray());
            JsonHelper.AssocPath(dataBinding, "ranks", new JArray());
            JsonHelper.AssocPath(dataBinding, "sortInfo", new JObject());
            JsonHelper.AssocPath(dataBinding, "customData", new JArray());
            JsonHelper.AssocPath(dataBinding, "uiSortInfo", new JObject());
            dynamic valuesSetting = new JObject();
            dynamic values = new JArray();
            // A null or empty columnNames leaves values empty, so the slicer still gets a
            // pivotSetting, just with no columns.
            if (columnNames?.Count > 0)
            {
                // For example, ["Region","City"] yields two entries in the same order, each with
                // valueType 1.
                for (int index = 0, count = columnNames.Count; index < count; index++)
                {
                    var columnName = columnNames[index];
                    dynamic item = new JObject();
                    item.columnName = columnName;
                    item.valueType = 1;
                    values.Add(item);
                }
            }
            valuesSetting.options = new JObject();
            valuesSetting.values = values;
            dynamic pivotSetting = new JObject();
            switch (slicerType)
            {
                // These two slicer types nest the values one level deeper, at
                // pivotSetting.collection.groups[0].roles.columns.
                case "treeSlicer":
                case "comboBoxSlicer":
                    pivotSetting.collection = new JObject();
                    pivotSetting.collection.groups = new JArray();
                    dynamic axes = new JObject();
                    axes.name = "multi-dimensions";
                    axes.options = new JObject();
                    axes.roles = new JObject();
                    axes.roles.columns = valuesSetting;
                    pivotSetting.collection.groups.Add(axes);
                    break;
                default:
                    pivotSetting.columns = valuesSetting;
                    break;
            }
            JsonHelper.AssocPath(dataBinding, "pivotSetting", pivotSetting);
            // This runs last, after pivotSetting is attached, so the binding ends with the column
            // list held only under pivotSetting.
            JsonHelper.Dissoc(dataBinding, "columnNames"); //删除columnNames
        }

        #endregion
    }
}
