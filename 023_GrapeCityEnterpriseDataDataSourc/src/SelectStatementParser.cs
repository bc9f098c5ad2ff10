/*
 * Builds a single-table SelectStatement from a table name, with empty join and compound lists so
 * the statement has no joins or compound parts. One overload selects every column through a lone
 * "*" column, and the other creates one column per given name.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.SqlOptimizer;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    class SelectStatementParser
    {
        public static SelectStatement Parse(string tableName)
        {
            return new SelectStatement()
            {
                Columns = new List<ColumnExpression>() { new ColumnExpression() { ColumnName="*"} },
                CompoundStatements =new List<CompoundSelectStatement>() { },
                JoinTables=new List<JoinTable>() { },
                TableOrSubquery=new TableOrSubquery() { Name=tableName}
            };
        }
        /// <summary>
        /// Column order follows columnNames, and the names are read once into a list. For example,
        /// "Orders" with Id and Total yields two columns, while an empty sequence yields no columns
        /// rather than "*".
        /// </summary>
        public static SelectStatement Parse(string tableName, IEnumerable<string> columnNames)
        {
            return new SelectStatement()
            {
                Columns = columnNames.Select(colName => new ColumnExpression() { ColumnName = colName }).ToList(),
                CompoundStatements = new List<CompoundSelectStatement>() { },
                JoinTables = new List<JoinTable>() { },
                TableOrSubquery = new TableOrSubquery() { Name = tableName }
            };
        }
    }
}
