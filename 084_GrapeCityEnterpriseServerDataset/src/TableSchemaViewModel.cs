/*
 * Describes one database table for schema browsing: its display name, short name, schema and,
 * optionally, its columns. The public constructor fills in the names. Only when loadColumns is
 * true does it ask SchemaHelper for the "columns" schema of that table and turn each row into a
 * ColumnViewModel. CreateEmptyModel gives an instance with only an empty column list.
 */
using GrapeCity.Enterprise.Data.DatasetManager;
using System;
using System.Collections.Generic;
using System.Data;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// 表数据视图模型
    /// </summary>
    public class TableSchemaViewModel : SchemaViewBase
    {
        /// <summary>
        /// 数据表名称，如果有schema格式为 schema.tableName,没有schema格式为 tableName
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 短表名，就是表名自己
        /// </summary>
        public string OriginName { get; set; }

        /// <summary>
        /// 模式
        /// </summary>
        public string TableSchema { get; set; }

        /// <summary>
        /// 包含的列
        /// </summary>
        public List<ColumnViewModel> Columns { get; set; } = new List<ColumnViewModel>();

        private TableSchemaViewModel()
        {
        }

        public static TableSchemaViewModel CreateEmptyModel() => new();

        public TableSchemaViewModel(SchemaHelper schemaHelper, string schema, string shortTableName, bool loadColumns)
        {
            // A null schema is stored as an empty string, but BuildDisplayTableName still receives
            // the raw value.
            TableSchema = string.IsNullOrEmpty(schema) ? string.Empty : schema;
            OriginName = shortTableName;
            Name = BuildDisplayTableName(schema, shortTableName);
            if (loadColumns)
            {
                var schemaAndTable = new SchemaNamePair<string, string>(schema, shortTableName);
                DataTable columnTable = schemaHelper.GetUnifiedSchema("columns", schemaAndTable.Schema, schemaAndTable.Name);

                foreach (DataRow row in columnTable.Rows)
                {
                    // A TypeSupplement of "Date", in any case, becomes "Date". Other rows use the
                    // short CLR type name, so System.Int32 gives "Int32".
                    Columns.Add(new ColumnViewModel
                    {
                        Name = (string)row["ColumnName"],
                        DataType = StringComparer.InvariantCultureIgnoreCase.Equals("Date", row["TypeSupplement"]) ? "Date" : ((Type)row["DataType"]).Name
                    });
                }
            }
        }
    }
}
