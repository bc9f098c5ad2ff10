using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>
    /// The analysis query parts: data types (053), DAX (057) and DQL (058).
    /// </summary>
    public class DataTypeDaxAndDqlTests
    {
        [Fact]
        public void GetDataType_NegativeFraction_IsFloat()
        {
            Assert.Equal(DataType.Float, (-1.5).GetDataType());
            Assert.Equal(DataType.Float, "-2.25".GetDataType());
        }

        [Fact]
        public void DaxChecker_UnknownMeasure_IsNoMatch()
        {
            var measure = new DaxExpressionItem("Missing", DaxExpressionType.MeasureName);
            var sum = new DaxExpressionItem("+", DaxExpressionType.BinaryOperator, new[] { new DaxExpressionItem("1", DaxExpressionType.Constant), new DaxExpressionItem("Missing", DaxExpressionType.MeasureName) });

            Assert.False(DaxExpressionChecker.HasAggregateFunction(measure, out _));
            Assert.False(DaxExpressionChecker.HasWindowFunction(sum, out _));
        }

        [Fact]
        public void DaxConstant_UnderCommaCulture_IsWrittenWithADot()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.5", new DaxExpressionItem("1.5", DaxExpressionType.Constant).ToString().Trim());
                Assert.Equal("1.5E+20", new DaxExpressionItem("1.5E+20", DaxExpressionType.Constant).ToString().Trim());
                Assert.Equal("0.25", new DaxExpressionItem(0.25, DaxExpressionType.Constant).ToString().Trim());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DaxConstant_WithQuotes_ParsesBack()
        {
            var text = new DaxExpressionItem("5\" screen", DaxExpressionType.Constant).ToString().Trim();

            Assert.Equal(text, DaxParser.ParseExpression(text).Value);
        }

        [Fact]
        public void DaxVariable_WithDotInColumnName_IsExpanded()
        {
            var attributes = new List<CustomAttribute>
            {
                new CustomAttribute { Type = CustomAttributeTypeEnum.VAR, TableName = "Orders", ColumnId = "Net.Amount", Definition = "SUM('Orders'[Amount])" },
                new CustomAttribute { Type = CustomAttributeTypeEnum.measure, TableName = "Orders", ColumnId = "Other", Definition = "1" },
            };

            var expression = DaxParser.ParseExpression("'Orders'[Net.Amount] * 2", true, attributes);

            Assert.Equal("SUM", expression.Arguments[0].Value);
        }

        [Fact]
        public void DaxVariable_OnlyEntryInList_IsExpanded()
        {
            var attributes = new List<CustomAttribute>
            {
                new CustomAttribute { Type = CustomAttributeTypeEnum.VAR, TableName = "Orders", ColumnId = "Net", Definition = "SUM('Orders'[Amount])" },
            };

            var expression = DaxParser.ParseExpression("'Orders'[Net] * 2", true, attributes);

            Assert.Equal("SUM", expression.Arguments[0].Value);
        }

        [Fact]
        public void DqlJoins_EnumeratedTwice_AreKept()
        {
            var statement = QueryParser.ParseQuery("FROM [orders] SELECT [orders].[region] JOIN orders -> customers LEFT").Single();

            Assert.Equal("customers", statement.JoinRelations.Single().Target);
            Assert.Equal(JoinType.Left, statement.JoinRelations.Single().JoinType);
        }
    }
}
