/*
 * Identifies a query column by table and column id. It also carries the sub-column kind, a
 * custom-attribute flag, a timezone offset and extra information.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class Column
    {
        public string ColumnId { get; set; }
        public string TableName { get; set; }
        public SubColumnTypeEnum SubColumnType { get; set; }
        public string AttributeId { get; set; }
        public bool IsCustomAttribute { get; set; }
        public int TimezoneOffset { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }
}
