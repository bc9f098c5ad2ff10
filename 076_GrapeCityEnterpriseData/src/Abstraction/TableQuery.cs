/*
 * Describes one table in a join model: Id, type, name or SQL, data source, union type and map,
 * filters, SQL expression fields, nested tables and parameter values. Clone copies the whole
 * structure, recursing through nested Tables.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class TableQuery : ICloneable
    {
        public string Id { get; set; }

        public TableType TableType {get;set;}

        public string TableName { get; set; }

        public string Sql { get; set; }

        public string DataSourceId { get; set; }

        public UnionType UnionType { get; set; }

        /// <summary>
        /// Clone copies each dictionary into a new one with ToDictionary, so editing a clone's map
        /// leaves the original unchanged; keys and values are strings and need no further copying.
        /// </summary>
        public List<Dictionary<string, string>> UnionMap { get; set; }

        public List<DataSetFilter> Filters { get; set; }

        public List<DataSetField> SQlExpressions { get; set; }

        /// <summary>
        /// Nested tables are cloned recursively; a null list stays null and an empty list yields a
        /// new empty list.
        /// </summary>
        public List<TableQuery> Tables { get; set; }

        public List<DataSetQueryValue> Parameters { get; set; }

        public virtual object Clone()
        {
            // Each list is rebuilt element by element and stays null if it was null; the string,
            // TableType and UnionType members are assigned directly.
            var result = new TableQuery()
            {
                Id = this.Id,
                TableType = this.TableType,
                TableName = this.TableName,
                Sql = this.Sql,
                DataSourceId = this.DataSourceId,
                UnionType = this.UnionType,
                UnionMap = this.UnionMap?.Select(dict => dict.ToDictionary(p => p.Key, p => p.Value)).ToList(),
                Filters = this.Filters?.Select(f => f.Clone()).Cast<DataSetFilter>().ToList(),
                SQlExpressions = this.SQlExpressions?.Select(e => e.Clone()).Cast<DataSetField>().ToList(),
                Tables = this.Tables?.Select(t => t.Clone()).Cast<TableQuery>().ToList(),
                Parameters = this.Parameters?.Select(p => p.Clone()).Cast<DataSetQueryValue>().ToList(),
            };
            return result;
        }
    }
}
