/*
 * Top-level description of a data set: name, fields, group fields, query, a flat filter list, a
 * filter tree, custom SQL tables, an Indexed flag and incremental update settings. Clone builds a
 * deep copy by calling each member's Clone and replacing null lists with new empty ones, so the
 * copy always has non-null lists.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    [Serializable]
    public class DataSetDocument : ICloneable
    {
        public string Name { get; set; }

        public List<DataSetField> Fields { get; set; } = new List<DataSetField>();

        public List<DataSetField> GroupFields { get; set; } = new List<DataSetField>();

        public DataSetQuery Query { get; set; }

        public List<DataSetFilter> Filters { get; set; } = new List<DataSetFilter>();

        /// <summary>
        /// The root filter node starts as an AND group with no children; Clone falls back to this
        /// same default when FilterConditions is null.
        /// </summary>
        public DataSetFilterTree FilterConditions { get; set; } = new DataSetFilterTree() { ConditionType = ConditionType.AndGroup};


        public List<DataSetCustomTable> CustomSqlTables { get; set; } = new List<DataSetCustomTable>();

        public bool Indexed { get; set; }

        public IncrementalUpdateSettings IncrementalUpdateSettings { get; set; }

        public object Clone()
        {
            // Query and IncrementalUpdateSettings stay null when they are null, while every list
            // falls back to a new empty list; Indexed is a bool and is assigned directly.
            var result = new DataSetDocument()
            {
                Name = Name,
                Query = Query?.Clone() as DataSetQuery,
                Fields = Fields
                ?.Select(f => f.Clone())
                ?.Cast<DataSetField>()
                ?.ToList() ?? new List<DataSetField>(),
                GroupFields = GroupFields
                ?.Select(f => f.Clone())
                ?.Cast<DataSetField>()
                ?.ToList() ?? new List<DataSetField>(),
                Filters = Filters?.Select(f => f.Clone())
                    ?.Cast<DataSetFilter>()
                    ?.ToList() ?? new List<DataSetFilter>(),
                FilterConditions = FilterConditions?.Clone() as DataSetFilterTree ?? new DataSetFilterTree() { ConditionType = ConditionType.AndGroup },
                CustomSqlTables = CustomSqlTables?.Select(c => c.Clone())
                    .Cast<DataSetCustomTable>()
                    ?.ToList() ?? new List<DataSetCustomTable>(),
                Indexed = this.Indexed,
                IncrementalUpdateSettings = this.IncrementalUpdateSettings?.Clone() as IncrementalUpdateSettings
            };

            return result;
        }
    }
}
