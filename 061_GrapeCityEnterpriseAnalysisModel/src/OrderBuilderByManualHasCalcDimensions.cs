/*
 * Builds a DAX window expression that numbers a dimension's rows in a manually given member order.
 * GetOrderByManualInnerExp turns the manual list into a SWITCH that maps each member to its list
 * position. GetTable adds that SWITCH as a column under a fixed name and takes the distinct rows.
 * GetExpression then wraps the table in the window function and orders it by that column, so the
 * column name in GetTable and in CreateOverOrderByExp must stay the same.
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
	internal class OrderBuilderByManualHasCalcDimensions : OrderBuilderBaseHasCalcDimensions
	{
		public OrderBuilderByManualHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(dimension, model, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
		{
		}

		/// <summary>
		/// Passes the caller's filter as the relation and the calculated filters as window filters,
		/// and adds the base class's remove-filters to the window.
		/// </summary>
		public IDaxElement GetExpression(string? targeTableName = null, IDaxElement? filterExpression = null, IEnumerable<IDaxElement>? calcFilters = null)
		{
			string windowName = "ROWNUMBERW";
			var table = GetTable(targeTableName);
			var over = CreateOverOrderByExp();
			var removefilters = GetRemoveFilters();

			return Helper.CreateWindowFunctionElement(windowName, inner: table, over: over, relation: filterExpression, filters: removefilters, windowFilters: calcFilters);
		}

		/// <summary>
		/// Precondition: Dimension.OrderBy must be an OrderByManual, otherwise the cast yields null
		/// and reading Manual throws. The removeFilters argument is not used here.
		/// </summary>
		public override IDaxElement GetTable(string? targeTableName, IDaxElement? removeFilters = null)
		{
			var orderByManualInnerExp = GetOrderByManualInnerExp((Dimension.OrderBy as OrderByManual).Manual);
			var innerElement = new DaxNameElement(JsonDaxNameType.Dimension_Order, Helper.QuoteName(GetOrerByManualName(), "\"")!);
			var newTable = new List<(IDaxElement, IDaxElement)>() { (innerElement, orderByManualInnerExp) };
			// Distinct keeps one row per dimension value and sort position, so each member is
			// numbered once.
			return Helper.CreateDistinct(ExtraInfoHandler.CreateAddColumnsOrSelectColumns(targeTableName, Dimension.Column, newTable));
		}

		/// <summary>
		/// Shared by GetTable, which creates the column, and CreateOverOrderByExp, which sorts on
		/// it, so the two always refer to the same column.
		/// </summary>
		string GetOrerByManualName()
		{
			return "OrderByManualInnerExp";
		}

		IDaxElement CreateOverOrderByExp()
		{
			// Sorts only on the manual-position column, so rows follow list order rather than
			// their values.
			var exp = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy");
			var sortColumn = new DaxExpressionElement(JsonDaxExpressionType.Column, "[" + GetOrerByManualName() + "]");

			Helper.AddRelationAndElements(exp, sortColumn);
			return exp;
		}

		/// <summary>
		/// Produces SWITCH(column, v0, 0, v1, 1, …, n) with n = list.Length as the default. For the
		/// list ["B","A"] this gives SWITCH(col, "B", 0, "A", 1, 2), so members not in the list
		/// rank after every listed one.
		/// </summary>
		IDaxElement GetOrderByManualInnerExp(object[] list)
		{
			var switchExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "SWITCH");

			var columnExp = ExtraInfoHandler.ColumnHandleExtraInfoExpressionElement(Dimension.Column);
			var allElements = new List<IDaxElement>();
			allElements.Add(columnExp);
			for (int i = 0; i < list.Length; i++)
			{
				var candi = list[i];
				// A null entry becomes a Null element rather than a constant, so a blank member
				// can also be given a position.
				var item = candi == null ? new DaxExpressionElement(JsonDaxExpressionType.Null, System.DBNull.Value)
					: new DaxExpressionElement(JsonDaxExpressionType.Constant, candi);
				var sort = new DaxExpressionElement(JsonDaxExpressionType.Constant, i);
				allElements.Add(item);
				allElements.Add(sort);
			}

			// The trailing odd argument is SWITCH's default result, the position one past the last
			// listed member.
			allElements.Add(new DaxExpressionElement(JsonDaxExpressionType.Constant, list.Length));

			Helper.AddRelationAndElements(switchExp, [.. allElements]);
			return switchExp;
		}


	}
}
