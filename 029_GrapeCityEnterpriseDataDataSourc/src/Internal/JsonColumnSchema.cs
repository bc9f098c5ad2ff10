/*
 * A column schema that also records the JSON path of its source token.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    public class JsonColumnSchema : ColumnSchema
    {
        public string JSONPath { get; set; }
    }
}
