using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>
    /// DAX (057) and DQL (058) text parsed by the lexers and parsers generated from their grammars.
    /// </summary>
    public class QueryParserTests
    {
        [Fact]
        public void Dax_EvaluateQuery_GivesFunctionTreeWithVariablesAndOrder()
        {
            var statement = DaxParser.ParseQueryStatement(
                "DEFINE VAR minimum = 5 " +
                "EVALUATE SUMMARIZECOLUMNS('Customers'[Region], \"Total\", SUM('Orders'[Amount]) * 2) " +
                "ORDER BY 'Customers'[Region] DESC");

            var table = statement.TableExpression;
            Assert.Equal(DaxExpressionType.Function, table.Type);
            Assert.Equal("SUMMARIZECOLUMNS", table.Value);
            Assert.Equal(new object[] { "'Customers'[Region]", "\"Total\"", "*" }, table.Arguments.Select(a => a.Value));
            var product = table.Arguments[2];
            Assert.Equal(DaxExpressionType.BinaryOperator, product.Type);
            Assert.Equal("SUM", product.Arguments[0].Value);
            Assert.Equal("'Orders'[Amount]", product.Arguments[0].Arguments[0].Value);
            Assert.Equal("5", table.DefineStatements.VarDefineStatements["minimum"].Expression.Value);
            var order = Assert.Single(statement.OrderByOptional.OrderByExpression.Arguments);
            Assert.False(order.IsASC);
        }

        [Fact]
        public void Dax_OperatorPrecedenceAndConditions()
        {
            var expression = DaxParser.ParseExpression("1 + 2 * 3 > [Limit] && !TRUE");

            Assert.Equal("&&", expression.Value);
            var comparison = expression.Arguments[0];
            Assert.Equal(">", comparison.Value);
            Assert.Equal("+", comparison.Arguments[0].Value);
            Assert.Equal("*", comparison.Arguments[0].Arguments[1].Value);
            Assert.Equal("not", expression.Arguments[1].Value);
        }

        [Fact]
        public void Dax_MalformedQuery_IsRejected()
        {
            var error = Assert.Throws<InvalidOperationException>(() => DaxParser.ParseQueryStatement("SUMMARIZECOLUMNS('Orders'[Amount])"));
            Assert.Equal("invalid Evaluate Expression", error.Message);

            BlackOrWhiteListNames.FunctionBlackList.Add("PATH");
            try
            {
                var denied = Assert.Throws<DaxParserException>(() => DaxParser.ParseExpression("PATH('Orders'[Id], 'Orders'[Parent])", unlimited: false));
                Assert.Equal(78301, denied.ErrorCode);
            }
            finally
            {
                BlackOrWhiteListNames.FunctionBlackList.Remove("PATH");
            }
        }

        [Fact]
        public void Dql_SelectStatement_GivesItemsFilterGroupingAndOrder()
        {
            var statement = QueryParser.ParseQuery(
                "FROM [orders] SELECT LIMIT 10 [orders].[region], Sum([orders].[amount]) AS total " +
                "WHERE [orders].[amount] >= 5 AND [orders].[region] <> 'South' " +
                "GROUP BY [orders].[region] ORDER BY total DESC").Single();

            Assert.Equal("orders", statement.BaseEntity);
            Assert.Equal(2, statement.QueryItems.Count);
            Assert.Equal("total", statement.QueryItems[1].Alias);
            Assert.Equal(10m, statement.Limit);
            Assert.Single(statement.GroupList);
            Assert.False(Assert.Single(statement.OrderList).IsASC);
            Assert.Equal("((orders.amount >= 5) AND (orders.region <> South))", statement.Filter.ToString());
        }
    }
}
