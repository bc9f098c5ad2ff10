/*
 * Turns each calculated filter of the pivot model into a DAX FILTER over a table that holds the
 * calculated value, keeping the rows where that value meets the filter's condition. Build maps
 * every entry of Model.CalcFilters through BuildCalcFilter. BuildCalcFilter asks GetTableAndName
 * for a column name and a table, then asks GetFilterExpression for a condition on that same name.
 * GetTableAndName copies the filter into a rank or identity value and lets the matching value
 * builder produce the name and expression. It wraps them in SUMMARIZE over the dimensions, or in a
 * single ROW when there are none.
 */
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
  internal class CalcFilterTableDaxBuilder : CalcValueBase
  {
    private readonly IModelContext _modelContext;
    public CalcFilterTableDaxBuilder(PivotModel pivotModel,
      List<CustomAttributeExt> customAttributes,
      FilterTree globalFilter,
      IReadOnlyDictionary<string, object> extensionInfo,
      IModelContext modelContext,
      ILoggerFactory loggerFactory) :
      base(pivotModel, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
    {
      _modelContext = modelContext;
      // Replaces the handler the base constructor built from the raw extension dictionary with one
      // built from the dictionary as rebuilt by Helper.ReBuildExtensionDict, so the attribute
      // columns added for the SUMMARIZE source use the rebuilt settings.
      ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(Helper.ReBuildExtensionDict(extensionInfo), customAttributes, loggerFactory, modelContext, globalFilter, pivotModel);
    }

    public List<IDaxElement> Build()
    {
      // Returns null rather than an empty list when the model has no calculated filters; otherwise
      // it returns one FILTER element per calculated filter, in the same order.
      return Model.CalcFilters?.Select(calcFilter => BuildCalcFilter(calcFilter)).ToList();
    }

    private IDaxElement BuildCalcFilter(ICalcFilter calcFilter)
    {
      var table = new DaxExpressionElement(JsonDaxExpressionType.Function, "FILTER");
      var (calcValueName, calcValueTable) = GetTableAndName(calcFilter);

      // The condition refers to the column by the name the value builder returned, which is also
      // the name SUMMARIZE or ROW gives its added column, so the two must stay in step.
      var filterExpression = GetFilterExpression(calcValueName, calcFilter);
      table.AddRelationAndElements(calcValueTable, filterExpression);

      return table;
    }

    private (string, IDaxElement) GetTableAndName(ICalcFilter calcFilter)
    {
      var filterTableBuilder = new FilterTableBuilder(Model.Dimensions, GlobalFilter, Model.Filters, CustomAttributes, ExtensionInfo, _modelContext, LoggerFactory, false);

      // Without model filters the condition is null, and neither the value builders nor the
      // calculate table receive an extra filter.
      var filterConditionElement = Model.Filters == null ? null : new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, filterTableBuilder.GetCondition());

      string name = string.Empty;
      IDaxElement innerExpression = null;
      IDaxElement table = null;
      // Only Rank and Identity are handled; any other type leaves the name empty and the inner
      // expression and table null, and these still go into the SUMMARIZE or ROW below.
      switch (calcFilter.Type)
      {
        case CalculationTypeEnum.Rank:
          var rankValueDaxBuilder = new CalcValueRankDaxBuilder(CreateRankValue(calcFilter as RankValueFilter), Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
          name = rankValueDaxBuilder.GetName();

          // The name goes in as a quoted string so that it declares the added column's name rather
          // than referring to an existing column.
          innerExpression = new DaxNameElement(
            JsonDaxNameType.Table_Column_Exact, new DaxExpressionItem(Helper.QuoteName(name, "\""), DaxExpressionType.STRING));
          table = rankValueDaxBuilder.GetExpression(filterConditionElement);
          break;
        case CalculationTypeEnum.Identity:
          var identityValueDaxBuilder = new CalcValueIdentityDaxBuilder(CreateIdentityValue(calcFilter as IdentityValueFilter), Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
          name = identityValueDaxBuilder.GetName();
          innerExpression = new DaxNameElement(
            JsonDaxNameType.Table_Column_Exact, new DaxExpressionItem(Helper.QuoteName(name, "\""), DaxExpressionType.STRING));
          table = identityValueDaxBuilder.GetExpression(filterConditionElement);
          break;
      }

      if (Model.Dimensions?.Any() ?? false)
      {
        // Attribute columns for the extra-info handler are passed only for a Rank filter divided
        // by columns; every other case passes null.
        var extraHandleColumns = calcFilter.Type == CalculationTypeEnum.Rank ? calcFilter.DivideBy.Type == DivideTypeEnum.Column ? calcFilter.DivideBy.Columns : null : null;
        var calculateTable = Helper.CreateCalculateTable(ExtraInfoHandler.CreateAddColumnsOrSelectAttributes(null, null, null, extraHandleColumns), filterConditionElement, null);
        // A group DivideBy (Column) with columns groups by those columns alone, so the calculation
        // is evaluated per group; otherwise all the dimensions are the group-by.
        var groupByColumns = new DimensionDaxBuilderSummarize(Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext).GetAllGroupByColumns(calcFilter.DivideBy.Type == DivideTypeEnum.Column ? calcFilter.DivideBy.Columns : null);
        var summarizeTable = new DaxTableElement(JsonTableType.Expression, "SUMMARIZE");
        summarizeTable.AddRelationAndElements(calculateTable);
        summarizeTable.AddRelationAndElements(groupByColumns);
        summarizeTable.AddRelationAndElements(innerExpression);
        summarizeTable.AddRelationAndElements(table);
        return (name, summarizeTable);

      }
      // With no dimensions there is nothing to group by, so the calculated value is computed once
      // as a one-row table.
      var rowTable = new DaxTableElement(JsonTableType.Expression, "ROW");
      rowTable.AddRelationAndElements(innerExpression);
      rowTable.AddRelationAndElements(table);
      return (name, rowTable);
    }

    private IDaxElement GetFilterExpression(string calcValueName, ICalcFilter calcFilter)
    {

      var filter = new FilterItem(CustomAttributes);
      var item = new DaxExpressionItem("[" + calcValueName + "]", DaxExpressionType.COLUMN);
      // Only a rank filter can compare by percentage, taken from its options; identity filters
      // compare the plain value.
      var usePercentage = calcFilter is RankValueFilter filter1 && filter1.Options.UsePercentage;
      var filterExpressionItem = filter.ParseFilter(item, calcFilter.FilterBy, usePercentage: usePercentage);
      return new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, filterExpressionItem);
    }

    private RankValue CreateRankValue(RankValueFilter filter)
    {
      return new RankValue { Value = filter.Value, DivideBy = filter.DivideBy, Options = filter.Options, Type = filter.Type };
    }

    private IdentityValue CreateIdentityValue(IdentityValueFilter filter)
    {
      return new IdentityValue() { Value = filter.Value, Type = filter.Type, DivideBy = filter.DivideBy };
    }
  }
}
