/*
 * Renders aggregations for relational databases so that a "distinct count" aggregation, on a plain
 * field or on an expression, becomes COUNT(DISTINCT ...) followed by the quoted alias. Every other
 * aggregation is handed to the base text generator unchanged.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class RDBMSTextGenerator : TextGeneratorDefault
    {
        public RDBMSTextGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        protected override string BuildAggregateFunction(AggregationField aggregationField)
        {
            string dataField = QuoteIdentifier(aggregationField.DataField);
            string alias = QuoteIdentifier(aggregationField.Alias);
            // The name is lowercased before comparing, so "Distinct Count" also matches; the alias
            // follows the closing parenthesis after a single space with no AS keyword, e.g. field
            // Amount with alias Total gives COUNT(DISTINCT <quoted Amount>) <quoted Total>.
            if (aggregationField.Aggregation.ToLower() == "distinct count")
            {
                return "COUNT(DISTINCT " + dataField + ") " + alias;
            }
            else
            {
                return base.BuildAggregateFunction(aggregationField);
            }
        }
        /// <summary>
        /// 生成聚合计算表达式.
        /// </summary>
        /// <param name="aggregationSqlField">聚合计算表达式.</param>
        /// <param name="sqlParameters">传出自定义语句中的参数.</param>
        /// <returns>生成的SQL语句.</returns>
        protected override string BuildAggregateExpressionFunction(AggregationExpressionField aggregationSqlField, out List<DataSetQueryValue> sqlParameters)
        {
            string expression = aggregationSqlField.Expression;
            string alias = QuoteIdentifier(aggregationSqlField.Alias);

            if (aggregationSqlField.Aggregation.ToLower() == "distinct count")
            {
                // The expression is rewritten before it is wrapped, and the parameter list is
                // taken from this rewritten text, so it reflects what is actually emitted.
                expression = ReviseGroupExpression(expression);
                // 改完之后，重新遍历一次 ，找出参数
                SqlGenerator parser = new SqlGenerator(this.LoggerFactory);
                sqlParameters = parser.ReadParametersInCustomSql(expression);

                return "COUNT(DISTINCT " + expression + ") " + alias;
            }
            else// 其他情况
            {
                return base.BuildAggregateExpressionFunction(aggregationSqlField, out sqlParameters);
            }
        }
    }
}
