/*
 * Serves as the shared base for table functions. BuildTableColumns turns name/expression argument
 * pairs into named column nodes, and Build merges the column nodes that follow a table node into
 * that node's QueryTable. For each column, Build picks which compiled form to add and skips
 * columns the table already has. It then attaches the context's dimensions and rebuilds the
 * table's group filter, returning the table node with its table changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    abstract class BaseTableFunctionBuilder : DaxChangeQueryContextFunctionBuilder
    {
        #region 属性定义
        /// <summary>
        /// Reports the combined flags of all five scalar types rather than a single type.
        /// </summary>
        public override DataType ReturnDataType
        {
            get { return DataType.Integer | DataType.Real | DataType.Text | DataType.DateTime | DataType.Boolean; }
        }
        #endregion

        #region 编译数据
        protected IReadOnlyList<CompileNode> BuildTableColumns(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments)
        {
            List<CompileNode> tableCols = new List<CompileNode>();
            // Arguments come in (name, expression) pairs, so the caller must pass an even count;
            // an odd count would read past the end at i + 1. Error positions in the messages are
            // 1-based within this list.
            for (int i = 0; i < arguments.Count; i += 2)
            {
                string strColumnName = arguments[i].Value.ToString();
                if (string.IsNullOrEmpty(strColumnName))
                {
                    throw new InvalidOperationException($"Column name can not null or blank at argument {i + 1}");
                }

                // The name must be a quoted text constant, so "\"Total\"" becomes Total once the
                // quotes are stripped; a column reference or number is rejected.
                if (arguments[i].Type != DaxExpressionType.Const || !strColumnName.StartsWith("\"") || !strColumnName.EndsWith("\""))
                {
                    throw new InvalidOperationException($"Column name is not a string type at argument {i + 1}");
                }
                strColumnName = strColumnName.Substring(1, strColumnName.Length - 2); //去掉双引号
                // Each expression is built in its own context derived from the caller's, then
                // renamed to the stripped name.
                CompileNode node = ChangeBuildContext(buildContext, true, true, true).Build(arguments[i + 1]);
                node.NodeName = strColumnName;
                tableCols.Add(node);
            }
            return tableCols;
        }

        #endregion

        #region 公共函数
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            QueryTable table = arguments.First().QueryTable;
            if (table == null)
            {
                throw new InvalidOperationException($"No overload for function '{this.FunctionName}' takes the first argument is not a table");
            }
            List<QueryColumn> columns = new List<QueryColumn>();
            foreach (CompileNode node in arguments.Skip(1)) // 第一个参数是table
            {
                IBuildContext curBuildContext = node.BuildContext ?? buildContext;
                var col = node.GetCompiledColumnOnBaseTable(curBuildContext);  //是否连接原表的计算上可以避免出错
                // A column is swapped for its compiled form in curBuildContext's base table only
                // when it is a non-aggregate calculated column whose query context's base table is
                // this table and the table is on the data model. Every other case adds the column
                // compiled on the base table.
                if (!node.IsAggregate)
                {
                    //防止原表上的计算列、或者计算表上的计算列传递为物理列
                    if (col is CalculatedColumn calcCol && calcCol.QueryContext != null)
                    {
                        if (table.Equals(calcCol.QueryContext.BaseTable)) // 在原表上引用(VALUES)
                        {
                            if (table.IsOnDataModel()) // VALUES一个原表的计算列
                            {
                                QueryColumn origCol = node.GetCompiledColumnInThisTable(curBuildContext.BaseTable);
                                columns.Add(origCol);
                            }
                            else // VALUES计算表自己的列
                            {
                                columns.Add(col);
                            }
                        }
                        else // 在计算表上引用(FILTER,DISTINCT,SUMMARIZE)
                        {
                            columns.Add(col);
                        }
                    }
                    else // 物理列
                    {
                        columns.Add(col);
                    }
                }
                else // 聚合列
                {
                    columns.Add(col);
                }
            }
            foreach (var col in columns)
            {
                // Columns equal to one already on the table are skipped, so a repeated column is
                // added once.
                if (table.QueryColumns.Any(c => c.Equals(col)))
                {
                    continue;
                }
                table.AddColumn(col);
            }
            table.AttachDimensions(buildContext);
            // The group filter is rebuilt from scratch. A data-model table takes the whole group
            // dimension, while any other table keeps only the group columns that GetColumn
            // resolves on it.
            table.GroupFilter.Clear();
            if (table.IsOnDataModel())
            {
                table.GroupFilter.Merge(buildContext.GroupDimension); // 聚合过滤器:此表中过滤，对应此表交叉数据
            }
            else
            {
                foreach (var c in buildContext.GroupDimension.Columns)
                {
                    QueryColumn qc = table.GetColumn(c);
                    if (qc != null)
                    {
                        table.GroupFilter.Add(qc);
                    }
                }
            }

            return arguments.First();
        }
        #endregion
    }
}
