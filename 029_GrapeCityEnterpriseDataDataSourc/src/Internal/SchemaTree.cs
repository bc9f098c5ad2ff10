/*
 * Describes and validates the schema trees that drive JSON extraction. A tree holds named tables,
 * each with a root segment. A segment is either a typed leaf that names one column or an array
 * that groups child segments. Validation walks segments recursively and collects leaf names, so
 * uniqueness is checked over the same flattened column list that extraction produces.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class SchemaTree
    {
        public SchemaTreeTable[] Tables { get; set; }

        public void Validate()
        {
            // Requires at least one table, and table names must be unique ignoring case.
            if (Tables == null || !Tables.Any())
            {
                throw new Exception("Tables' definitions are empty.");
            }

            List<string> names = Tables.Select(t => t.TableName).ToList();
            if (names.Distinct(StringComparer.OrdinalIgnoreCase).Count() != names.Count)
            {
                throw new Exception("Duplicated table names found.");
            }
        }
    }

    internal class SchemaTreeTable
    {
        public string TableName { get; set; }

        public SchemaTreeSegment Schema { get; set; }

        public void Validate()
        {
            if (string.IsNullOrEmpty(TableName))
            {
                throw new Exception("TableName can not be empty.");
            }

            Schema.Validate();
        }
    }

    internal class SchemaTreeSegment
    {
        public string Name { get; set; }

        public SchemaSegmentSourceType Type { get; set; }

        /// <summary>
        /// The default path is "."; the extractor evaluates paths against the current row token.
        /// </summary>
        public string Path { get; set; } = ".";

        public SchemaTreeSegment[] Columns { get; set; }

        /// <summary>
        /// Only Number, String and DateTime map to a CLR type, with Number mapping to double. Array
        /// and any other type give null.
        /// </summary>
        internal Type ClrDataType => GetDataType(Type);

        private static Type GetDataType(SchemaSegmentSourceType sourceType)
        {
            switch (sourceType)
            {
                case SchemaSegmentSourceType.Number:
                    return typeof(double);
                case SchemaSegmentSourceType.String:
                    return typeof(String);
                case SchemaSegmentSourceType.DateTime:
                    return typeof(DateTime);
                default:
                    return null;
            }
        }

        public void Validate()
        {
            ValidateImpl(out _);
        }

        private void ValidateImpl(out List<string> columnNames)
        {
            // None means the type was never set.
            if (this.Type == SchemaSegmentSourceType.None)
            {
                throw new Exception("Value on Type property is missing.");
            }

            if (this.Type != SchemaSegmentSourceType.Array)
            {
                // Leaves need a name and no children, and that name is the single column they
                // contribute.
                if (string.IsNullOrEmpty(this.Name))
                {
                    throw new Exception("Value on Name property is missing.");
                }
                if (this.Columns != null && this.Columns.Any())
                {
                    throw new Exception("Columns should be null or empty collection.");
                }

                columnNames = new List<string>()
                {
                    this.Name,
                };
            }
            else
            {
                // Arrays need children and may hold at most one array child, since row expansion
                // splices a single nested array per level. An array's own Name is not checked.
                if (this.Columns == null || !this.Columns.Any())
                {
                    throw new Exception("Columns shouldn't be empty collection.");
                }
                if (this.Columns.Count(c => c.Type == SchemaSegmentSourceType.Array) > 1)
                {
                    throw new Exception("An array-type column can contain only one array-type child column.");
                }

                List<string> names = new List<string>();
                foreach (var column in this.Columns)
                {
                    column.ValidateImpl(out var colNames);
                    names.AddRange(colNames);
                }
                // Names are compared case-sensitively across the whole flattened subtree, so a
                // leaf inside a nested array clashes with a sibling leaf of the same name. Table
                // names, by contrast, ignore case.
                if (names.Count != names.Distinct().Count())
                {
                    throw new Exception("Duplicated column name found.");
                }

                columnNames = names;
            }
        }
    }
}
