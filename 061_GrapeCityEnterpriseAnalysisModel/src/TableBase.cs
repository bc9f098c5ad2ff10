/*
 * Holds one query table's state and renders it as DAX text: an EVALUATE line, then the table
 * expression, then an ORDER BY line only when sort items exist.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class TableBase : ITable
    {
        public string ModelID { get; set; }
        /// <summary>
        /// Starts as RawTable; the constructor of Table replaces it.
        /// </summary>
        public TableType TableType { get; set; } = TableType.RawTable;
        public DaxQueryStatement QueryStatement { get; set; } = new DaxQueryStatement();
        public Func<IDataReader, IDataReader> Handler { get; set; }

        /// <summary>
        /// Always returns a plain TableBase, even when called on a Table. The copy shares the same
        /// QueryStatement object and Handler delegate, so changes to the statement show in both.
        /// </summary>
        public TableBase Clone()
        {
            return new TableBase()
            {
                ModelID = ModelID,
                TableType = this.TableType,
                QueryStatement = QueryStatement,
                Handler = Handler
            };
        }

        public string ToDaxString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(Constants.EVALUATE);
            builder.AppendLine(QueryStatement.TableExpression.ToString());

            if (QueryStatement.OrderByOptional.OrderByExpression != null)
            {
                // For [Sales] ascending and [Year] descending, this yields ORDER BY [Sales]
                // ASC,[Year] DESC, with no space after the comma.
                var expList = QueryStatement.OrderByOptional.OrderByExpression.Arguments.Select(x =>
                {
                    var order = x.IsASC ? "ASC" : "DESC";
                    return $"{x.Value} {order}";
                });
                // Select is lazy, so Any and Join each enumerate the arguments; an empty list
                // writes no ORDER BY line.
                if (expList.Any())
                {
                    builder.AppendLine(Constants.ORDER_BY + " " + string.Join(",", expList));
                }
            }
            return builder.ToString();
        }
    }
}
