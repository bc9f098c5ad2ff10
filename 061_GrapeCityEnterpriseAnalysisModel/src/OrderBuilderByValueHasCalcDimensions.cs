/*
 * Builds a DAX window expression that numbers a dimension's rows by the value of a measure.
 * GetTable summarizes the dimension column together with its group-by columns and adds the
 * measure, computed by ValueDaxBuilderSummarize, as a named column. CreateOverOrderByExp orders by
 * that same measure name, and GetExpression wraps both in the window function with the caller's
 * filters.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

using System;
using System.Text.Json;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

using GrapeCity.Enterprise.Analysis.Modeling.Query;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class OrderBuilderByValueHasCalcDimensions : OrderBuilderBaseHasCalcDimensions
	{
		public OrderBuilderByValueHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(dimension, model, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
		{
		}

		public IDaxElement GetExpression(string? targeTableName = null, IDaxElement? filterExpression = null, IEnumerable<IDaxElement>? calcFilters = null)
		{
			string windowName = "ROWNUMBERW";
			var removefilters = GetRemoveFilters();
			var table = GetTable(targeTableName, null);
			var over = CreateOverOrderByExp();
			return Helper.CreateWindowFunctionElement(windowName, table, over: over, relation: filterExpression, filters: removefilters, windowFilters: calcFilters);
		}

		/// <summary>
		/// Precondition: Dimension.OrderBy must be an OrderByValue. When no target table is given,
		/// the table of the order value's column is used instead.
		/// </summary>
		public override IDaxElement GetTable(string? targeTableName, IDaxElement? removeFilters = null)
		{
			string name = "SUMMARIZE";
			var dimensionAttribute = ExtraInfoHandler.CreateAddColumnsOrSelectAttributes(null, Dimension.Column, targeTableName ?? (Dimension.OrderBy as OrderByValue).Value.Column.TableName, new Column[] { Dimension.Column });
			// Group-by columns come from the summarize dimension builder, so they match how
			// dimensions are grouped elsewhere.
			var dimensionGroupBy = new DimensionDaxBuilderSummarize(Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext).GetAllGroupByColumns(new Column[] { Dimension.Column });
			var builder = new ValueDaxBuilderSummarize((Dimension.OrderBy as OrderByValue).Value, Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
			var ValueName = Helper.CreateFullValueNameElement((Dimension.OrderBy as OrderByValue).Value);

			var ValueExpression = builder.GetExpression();
			var exp = new DaxTableElement(JsonTableType.Expression, name);


			// The order of these additions forms the SUMMARIZE arguments: the source first, then
			// the group-by columns, then the value name followed by its expression.
			Helper.AddRelationAndElements(exp, dimensionAttribute);
			Helper.AddRelationAndElements(exp, dimensionGroupBy);
			Helper.AddRelationAndElements(exp, ValueName);
			Helper.AddRelationAndElements(exp, ValueExpression);
			return exp;
		}

		IDaxElement CreateOverOrderByExp()
		{
			var exp = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy");
			// Ascending only when the order's text, upper-cased, equals "ASC"; any other value
			// passes isAsc as false.
			var isAsc = (Dimension.OrderBy as OrderByValue).Order.ToString()?.ToUpper() == "ASC";
			var OrderByExp = Helper.CreateFullValueExpressionElement((Dimension.OrderBy as OrderByValue).Value, isAsc: isAsc);

			Helper.AddRelationAndElements(exp, OrderByExp);
			return exp;
		}
	}
}
