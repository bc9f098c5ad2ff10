/*
 * Supplies the shared pieces that calculated-value builders combine into DAX window calculations:
 * the window function call, its PARTITIONBY and OrderBy arguments, the row or range frame, and the
 * column holding an aggregated value. GetValueName joins table, column, sub-column suffix and
 * aggregation with triple underscores. GetTable_InnerValueName emits that name as a quoted string
 * to declare a column. GetInnerExpression and GetOrderBy emit it in brackets to refer to it, so a
 * declared column and its references match only when called with the same special type. Subclasses
 * implement GetTable and GetInnerExpression.
 */
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
  internal abstract class CalcValueBuilderBase : ICalcValueBuilder
  {
    public abstract IDaxElement GetTable(Column[] divideByGroupColumns, IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null, string aggrTypeStr = null);

    public abstract IDaxElement GetInnerExpression(string aggrTypeStr = null);

    protected PivotModel Model { get; set; }
    protected List<CustomAttributeExt> CustomAttributes { get; set; }
    protected FilterTree GlobalFilter { get; set; }
    protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }

    protected IExtraInfoHandler ExtraInfoHandler { get; set; }

    protected ILoggerFactory LoggerFactory { get; set; }

    protected IModelContext ModelContext { get; set; }

    public CalcValueBuilderBase(PivotModel pivotModel, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
    {
      Model = pivotModel;
      CustomAttributes = customAttributes;
      GlobalFilter = globalFilter;
      ExtensionInfo = extensionInfo;
      LoggerFactory = loggerFactory;
      ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter, pivotModel);
      ModelContext = modelContext;
    }

    public IDaxElement GetWindowFun(string windowFunctionName)
    {
      return new DaxExpressionElement(JsonDaxExpressionType.Function, windowFunctionName);
    }

    public IDaxElement GetPartitionBy(Column[] divideByColumns)
    {
      // Null or empty divide-by columns give null, meaning no partition, instead of an empty
      // PARTITIONBY call.
      if (divideByColumns != null && divideByColumns.Any())
      {
        var partitionBy = new DaxExpressionElement(JsonDaxExpressionType.Function, "PARTITIONBY");
        var columnItems = divideByColumns.Select(column =>
        {
          // Each column's text comes from the extra-info handler, not straight from the column.
          var columnItem = new DaxExpressionItem(ExtraInfoHandler.ColumnHandleExtraInfoText(column), DaxExpressionType.COLUMN);
          return new DaxExpressionElement(JsonDaxExpressionType.Column, columnItem);
        });
        var columnParameters = columnItems.ToArray();
        partitionBy.AddRelationAndElements(columnParameters);
        return partitionBy;
      }
      return null;
    }


    public virtual IDaxElement GetOrderBy(ComputationalValue valueOfCalcValue, string order, string specialType = null)
    {
      var orderByElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy");
      var columnItem = new DaxExpressionItem("[" + GetValueName(valueOfCalcValue, specialType) + "]", DaxExpressionType.COLUMN);
      // Any order other than ASC in any letter case, such as "desc" or "", gives descending.
      columnItem.IsASC = order.ToUpper() == "ASC";
      var columnElement = new DaxExpressionElement(JsonDaxExpressionType.Column, columnItem);
      orderByElement.AddRelationAndElements(columnElement);
      return orderByElement;
    }

    public IDaxElement GetFrame(string rangeOrRow, object p1, string p2, object p3 = null, string p4 = null)
    {
      var frameElement = new DaxExpressionElement(JsonDaxExpressionType.Function, rangeOrRow);
      var left = GetFrameElement(p1, p2);
      // Either bound becomes null when its value is null or its string is empty, so calling with
      // only p1 and p2 gives a frame whose right bound is null.
      var right = GetFrameElement(p3, p4);
      frameElement.AddRelationAndElements(left, right);
      return frameElement;
    }

    protected IDaxElement GetInnerExpression(ComputationalValue valueOfCalcValue, string aggrTypeStr = null)
    {
      var valueNameItem = new DaxExpressionItem("[" + GetValueName(valueOfCalcValue, aggrTypeStr) + "]", DaxExpressionType.COLUMN);
      return new DaxExpressionElement(JsonDaxExpressionType.Table_Column, valueNameItem);
    }

    protected string GetValueName(ComputationalValue valueOfCalcValue, string specialType = null)
    {
      var tableName = valueOfCalcValue.Column.TableName;
      var columnName = valueOfCalcValue.Column.ColumnId;

      // A non-empty special type replaces the aggregation name. For example, table "T", column
      // "C", special type "Rank" and an empty suffix from Helper.GetSubType give "T___C___Rank". A
      // null or empty special type uses the string from Helper.GetAggregationStringX instead.
      var aggrTypeStr = string.IsNullOrEmpty(specialType) ? "___" + Helper.GetAggregationStringX(valueOfCalcValue.AggregationType) : "___" + specialType;
      return
        tableName + "___" +
        columnName + Helper.GetSubType(valueOfCalcValue.Column.SubColumnType) +
        aggrTypeStr;
    }

    protected IDaxElement GetTable_InnerValueName(ComputationalValue valueOfCalcValue, string aggrTypeStr)
    {
      var valueNameItem = new DaxExpressionItem(Helper.QuoteName(GetValueName(valueOfCalcValue, aggrTypeStr), "\""), DaxExpressionType.STRING);
      return new DaxNameElement(JsonDaxNameType.Table_Column_Exact, valueNameItem);
    }

    protected IDaxElement GetFrameElement(object left, string right)
    {
      if (left == null || string.IsNullOrEmpty(right)) return null;
      var frameElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "WINDOWFRAME");
      // Both bounds go in as string constants, whatever type left has.
      var leftElement = new DaxExpressionElement(JsonDaxExpressionType.Constant, new DaxExpressionItem(left, DaxExpressionType.STRING));
      var rightElement = new DaxExpressionElement(JsonDaxExpressionType.Constant, new DaxExpressionItem(right, DaxExpressionType.STRING));
      frameElement.AddRelationAndElements(leftElement, rightElement);
      return frameElement;
    }
  }

}
