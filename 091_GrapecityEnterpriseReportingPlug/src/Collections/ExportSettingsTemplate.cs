/*
 * Defines where export setting templates may be used and stores each template as UTF-8 JSON in one
 * mapped byte column. The entity turns the byte column into a template and back, and the template
 * carries its settings, the roles and the usage places.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Grapecity.Enterprise.Reporting.Plugin.Controllers;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Reporting.Plugin.Collections
{
    /// <summary>
    /// Values combine bitwise; All is 15, the OR of the four places, and Scheduler together with
    /// Viewer is 6.
    /// </summary>
    [Flags]
    public enum TargetPlaces
    {
        None = 0,
        API = 1,
        Scheduler = 2,
        Viewer = 4,
        Portal = 8,
        All = 15
    }

    [TableName("ScheduleTemplate")]
    [RowAccessControl]
    class ExportSettingTemplateEntity
    {
        [Mapped]
        byte[] Data;

        /// <summary>
        /// Returns null when nothing is stored; the caller's id replaces any Id that was serialized
        /// into the JSON.
        /// </summary>
        public ExportSettingTemplate GetData(string id)
        {
            if (Data == null)
            {
                return null;
            }

            var str = System.Text.Encoding.UTF8.GetString(Data);
            var ExportSetting = JsonSerializer.Deserialize<ExportSettingTemplate>(str);
            ExportSetting.Id = id;
            return ExportSetting;
        }
        /// <summary>
        /// A null template clears the column rather than storing a JSON null.
        /// </summary>
        public void SetData(ExportSettingTemplate dto)
        {
            if (dto == null)
            {
                Data = null;
                return;
            }

            var str = JsonSerializer.Serialize(dto);
            Data = System.Text.Encoding.UTF8.GetBytes(str);
        }
    }

    public class ExportSettingTemplate
    {
        public string Id { get; set; }
        public string ExportType { get; set; }
        public string ExportName { get; set; }

        [JsonConverter(typeof(DictionaryStringObjectJsonConverter))]
        public Dictionary<string, object> ExportSettings { get; set; } = new Dictionary<string, object>();
        public Dictionary<string, bool> AllowedSettings { get; set; } = new Dictionary<string, bool>();
        public string[] Roles { get; set; } 
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to uint.MaxValue, 4294967295, when a template sets no index.
        /// </summary>
        public uint Index { get; set; } = 0xffffffff;
        /// <summary>
        /// Written as enum names; a combined value such as 6 is written as "Scheduler, Viewer".
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public TargetPlaces TargetPlaces { get; set; }
    }
}
