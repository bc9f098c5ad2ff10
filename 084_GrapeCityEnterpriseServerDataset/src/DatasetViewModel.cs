/*
 * Full editable form of a dataset: its query, output fields, grouping fields, custom SQL tables,
 * filters, tags, comment and incremental-update setting. Filters appear both as a flat list of
 * expressions and as a nested condition tree. The incremental-update shape names the table, field
 * and alias involved.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetViewModel
    {
        public string Name { get; set; }

        public QueryViewModel Query { get; set; }

        public List<FieldViewModel> Fields { get; set; }

        //group Expression's kind of Field
        public List<FieldViewModel> GroupFields { get; set; }

        public List<CustomSqlTableViewModel> CustomSqlTables { get; set; }

        public List<FilterExpression> FilterExpressions { get; set; }

        //全局过滤器
        public FilterCondition FilterConditions { get; set; }

        public bool Indexed { get; set; } // 是否索引数据集

        public List<string> TagIds { get; set; }

        public string Comment { get; set; }

        public IncrementalUpdateFilterViewModel IncrementalUpdateSetting { get; set; }
    }

    public class IncrementalUpdateFilterViewModel
    {
        public string Table { get; set; }

        public string Field { get; set; }

        public string Alias { get; set; }
    }
}
