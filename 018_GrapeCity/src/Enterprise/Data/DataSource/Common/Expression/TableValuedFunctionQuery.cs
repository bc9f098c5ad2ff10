/*
 * Describes a table-valued function call as its function expression plus column definitions. Each
 * definition is an immutable name, CLR type and definition text, all fixed in its constructor.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class TableValuedFunctionQuery
    {
        public FunctionExpression FunctionExpression { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add definitions without
        /// creating it first.
        /// </summary>
        public List<WithColumnDef> WithColumnDefs { get; set; } = new List<WithColumnDef>();
    }

    public class WithColumnDef
    {
        /// <summary>
        /// Name of column.
        /// </summary>
        public string Column { get; }

        /// <summary>
        /// Data type of column.
        /// </summary>
        public Type DataType { get; }

        /// <summary>
        /// Original definition expression.
        /// </summary>
        public string Definition { get; }

        public WithColumnDef(string column, Type dataType, string definition)
        {
            Column = column;
            DataType = dataType;
            Definition = definition;
        }
    }
}
