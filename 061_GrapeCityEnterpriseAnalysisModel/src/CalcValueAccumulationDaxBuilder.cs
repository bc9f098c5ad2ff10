/*
 * Builds a DAX window-function expression tree for an accumulation calculated value: either a
 * running accumulation marked by the int.MinValue/int.MaxValue sentinels, or a moving window of
 * Previous rows before and Next rows after. GetAccumulationType classifies the options.
 * GetExpression then dispatches to a case builder, and every case ends in CreateOverFunExp, which
 * wraps a window function in CALCULATE, ordered by the model dimensions not in DivideBy and
 * optionally partitioned by the DivideBy columns. Moving cases return a value only when a COUNTW
 * of the constant 1 over the same frame equals the expected row count, otherwise a null element.
 * Average-of-average cases divide a windowed sum of sums by a windowed sum of counts. The
 * ICalcValueBuilder is created once in the constructor and supplies every table, inner expression,
 * partition and frame.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
	internal class CalcValueAccumulationDaxBuilder : CalcValueBase
	{
		/// <summary>
		/// Created once by the constructor and reused for every window function, table, inner
		/// expression, PARTITIONBY and frame this class builds.
		/// </summary>
		private readonly ICalcValueBuilder _calcValueBuilder;

		/// <summary>
		/// The constructor hands CalcValue.Value to _calcValueBuilder, so assigning a different
		/// CalcValue later does not rebuild that builder.
		/// </summary>
		public AccumulationValue CalcValue { get; set; }

		public CalcValueAccumulationDaxBuilder(AccumulationValue calcValue, PivotModel pivotModel, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
			: base(pivotModel, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
		{
			CalcValue = calcValue;
			// Must follow the CalcValue assignment, because SwitchCalcValueBuilder reads
			// CalcValue.Value.
			_calcValueBuilder = SwitchCalcValueBuilder();
		}

		public string GetName()
		{
			AccumulationCalcValueType calcValueType = GetAccumulationType();

			var valueExpression = Helper.ConvertComputationalValueToValue(CalcValue.Value);

			var accumulationType = CalcValue.Options.AccumulationType;

			// The suffix joins the options' accumulation type and the classified kind with "___";
			// e.g. AVGION_AVG with RunningAvgOnAvg_PartitionBy gives
			// "AVGION_AVG___RunningAvgOnAvg_PartitionBy" after the value's name.
			return Helper.CreateFullName(valueExpression, $"{accumulationType}{"___"}{calcValueType}");
		}

		/// <summary>
		/// over 系を含んだ計算式を返します。
		/// </summary>
		public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
		{
			AccumulationCalcValueType calcValueType = GetAccumulationType();

			IDaxElement expression = null;
			// Each kind maps to one builder. _PartitionBy kinds pass true, so DivideBy columns go
			// to PARTITIONBY; _GroupBy kinds pass false, so those columns go to the window's table
			// instead.
			switch (calcValueType)
			{
				case AccumulationCalcValueType.RunningNormal_PartitionBy:
					expression = BuildRunningNormalCase(filterExpression, calcFilters, true);
					break;
				case AccumulationCalcValueType.RunningAvgOnAvg_PartitionBy:
					expression = BuildRunningAvgOnAvgCase(filterExpression, calcFilters, true);
					break;
				case AccumulationCalcValueType.MovingIncludingNormal_PartitionBy:
					expression = BuildMovingIncludingNormalCase(filterExpression, calcFilters, true);
					break;
				case AccumulationCalcValueType.MovingIncludingAvgOnAvg_PartitionBy:
					expression = BuildMovingIncludingAvgOnAvgCase(filterExpression, calcFilters, true);
					break;
				case AccumulationCalcValueType.MovingExcludingNormal_PartitionBy:
					expression = BuildMovingExcludingNormalCase(filterExpression, calcFilters, true);
					break;
				case AccumulationCalcValueType.MovingExcludingAvgOnAvg_PartitionBy:
					expression = BuildMovingExcludingAvgOnAvgCase(filterExpression, calcFilters, true);
					break;

				case AccumulationCalcValueType.RunningNormal_GroupBy:
					expression = BuildRunningNormalCase(filterExpression, calcFilters, false);
					break;
				case AccumulationCalcValueType.RunningAvgOnAvg_GroupBy:
					expression = BuildRunningAvgOnAvgCase(filterExpression, calcFilters, false);
					break;
				case AccumulationCalcValueType.MovingIncludingNormal_GroupBy:
					expression = BuildMovingIncludingNormalCase(filterExpression, calcFilters, false);
					break;
				case AccumulationCalcValueType.MovingIncludingAvgOnAvg_GroupBy:
					expression = BuildMovingIncludingAvgOnAvgCase(filterExpression, calcFilters, false);
					break;
				case AccumulationCalcValueType.MovingExcludingNormal_GroupBy:
					expression = BuildMovingExcludingNormalCase(filterExpression, calcFilters, false);
					break;
				case AccumulationCalcValueType.MovingExcludingAvgOnAvg_GroupBy:
					expression = BuildMovingExcludingAvgOnAvgCase(filterExpression, calcFilters, false);
					break;
			}

			// Stays null if the kind matches none of the cases.
			return expression;
		}

		//Runningの通常、平均どうしの計算（足し算と足し算の計算、足し算とCount数 )の計算式を返します。
		private IDaxElement BuildRunningNormalCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy)
		{
			// A single CALCULATE over the window function derived from the accumulation type; no
			// frame element is passed.
			return CreateOverFunExp(filterExpression, calcFilters, needPartitionBy);
		}

		//Runningの平均の平均の計算式を返します。
		private IDaxElement BuildRunningAvgOnAvgCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy)
		{
			var stat = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);

			// The numerator sums, over the window with SUMW, an inner expression built for SUMX;
			// the denominator does the same for COUNTX, giving total over count rather than a mean
			// of means.
			var sumX = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, null, "SUMX", "SUMW");
			var countX = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, null, "COUNTX", "SUMW");

			Helper.AddRelationAndElements(stat, sumX, countX);

			return stat;
		}

		//Movingの（前後を含む）足し算の場合、足し算とCount数, 足し算とCount数、の計算式を返します。
		private IDaxElement BuildMovingIncludingNormalCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy, string aggrTypeStr = null, string overFunStr = null)
		{
			var statIf = new DaxExpressionElement(JsonDaxExpressionType.Function, "IF", null);
			var statEqualOp = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "=", null);
			var exp1 = new DaxExpressionElement(JsonDaxExpressionType.Constant, 1, null);

			// The frame spans Previous rows before to Next rows after the current row; e.g.
			// Previous 2 and Next 1 cover four rows.
			var frame = _calcValueBuilder.GetFrame("ROWS", GetMovingCalcValuePrevious(), "PRECEDING", GetMovingCalcValueNext(), "FOLLOWING");
			// Counts the rows actually present in that frame by applying COUNTW to the constant 1
			// with the same partition, order and frame as the value.
			var countW = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, exp1, aggrTypeStr, "COUNTW", frame);

			// The expected full-window size is Previous + 1 + Next. When the frame holds fewer
			// rows, the equality fails and the IF yields the null element instead of a partial
			// result.
			var exp2 = new DaxExpressionElement(JsonDaxExpressionType.Constant, GetIncludingMovingCount(), null);
			// For the plain case aggrTypeStr and overFunStr are null, so the inner expression and
			// window function fall back to the defaults from the value and the accumulation type.
			var overFunProp = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, null, aggrTypeStr, overFunStr, frame);
			var nullExp = new DaxExpressionElement(JsonDaxExpressionType.Null, System.DBNull.Value, null);

			Helper.AddRelationAndElements(statEqualOp, countW, exp2);
			// Child order is condition, value, else.
			Helper.AddRelationAndElements(statIf, statEqualOp, overFunProp, nullExp);

			return statIf;
		}

		//Movingの（前後を含む）平均の平均の計算式を返します。
		private IDaxElement BuildMovingIncludingAvgOnAvgCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy)
		{
			var stat = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);

			// Each operand is its own full-window IF, so an incomplete window nulls both numerator
			// and denominator.
			var sumAggr = BuildMovingIncludingNormalCase(filterExpression, calcFilters, needPartitionBy, "SUMX", "SUMW");
			var countAggr = BuildMovingIncludingNormalCase(filterExpression, calcFilters, needPartitionBy, "COUNTX", "SUMW");

			Helper.AddRelationAndElements(stat, sumAggr, countAggr);

			return stat;
		}

		//Movingの（前後を除く）足し算の場合、足し算とCount数, 足し算とCount数、の計算式を返します。
		private IDaxElement BuildMovingExcludingNormalCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy, string aggrTypeStr = null, string overFunStr = null)
		{
			// Rows before the current one only, Previous PRECEDING up to 1 PRECEDING, which leaves
			// the current row out.
			var frame1 = _calcValueBuilder.GetFrame("ROWS", GetMovingCalcValuePrevious(), "PRECEDING", 1, "PRECEDING");
			var table1 = CreateTableForUnionAll(filterExpression, calcFilters, needPartitionBy, aggrTypeStr, overFunStr, frame1);

			// Rows after the current one only, 1 FOLLOWING up to Next FOLLOWING.
			var frame2 = _calcValueBuilder.GetFrame("ROWS", 1, "FOLLOWING", GetMovingCalcValueNext(), "FOLLOWING");
			var table2 = CreateTableForUnionAll(filterExpression, calcFilters, needPartitionBy, aggrTypeStr, overFunStr, frame2);

			// The two half-frame tables are stacked so SUMX can total each column across both;
			// this one unionAll element is the table of both SUMX calls below.
			var unionAll = new DaxExpressionElement(JsonDaxExpressionType.Function, "UNIONALL", null);
			Helper.AddRelationAndElements(unionAll, table1, table2);

			var totalIf = new DaxExpressionElement(JsonDaxExpressionType.Function, "IF", null);
			var totalEqualOp = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "=", null);

			//す前だけにしたいのでCount(W)でいい。
			var sumX = Helper.CreateFunctionDaxExpressionElement("SUMX",
				unionAll, new DaxExpressionElement(JsonDaxExpressionType.Table_Column, GetInnerOverExpression(GetAccumulationType(), aggrTypeStr, "COUNTW"), null));

			// The expected size without the current row is Previous + Next; e.g. Previous 2 and
			// Next 1 need three rows, two counted in table1 and one in table2.
			var totalExp = new DaxExpressionElement(JsonDaxExpressionType.Constant, GetExcludingMovingCount(), null);
			Helper.AddRelationAndElements(totalEqualOp, sumX, totalExp);

			//overFunProp（長いので変数化します）
			var totalOverFunProp = Helper.CreateFunctionDaxExpressionElement("SUMX", 
				unionAll, new DaxExpressionElement(JsonDaxExpressionType.Table_Column, GetInnerOverExpression(GetAccumulationType(), aggrTypeStr, overFunStr), null));
			var spaceNullExp = new DaxExpressionElement(JsonDaxExpressionType.Null, System.DBNull.Value, null);

			// Result is IF(summed counts = Previous + Next, summed window values, null).
			Helper.AddRelationAndElements(totalIf, totalEqualOp, totalOverFunProp, spaceNullExp);

			return totalIf;
		}

		//Movingの（前後を除く）平均の平均の計算式を返します。
		private IDaxElement BuildMovingExcludingAvgOnAvgCase(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy)
		{
			var stat = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);

			// Each operand repeats the whole excluding-window check and builds its own two-table
			// UNIONALL.
			var sumAggr = BuildMovingExcludingNormalCase(filterExpression, calcFilters, needPartitionBy, "SUMX", "SUMW");
			var countAggr = BuildMovingExcludingNormalCase(filterExpression, calcFilters, needPartitionBy, "COUNTX", "SUMW");

			Helper.AddRelationAndElements(stat, sumAggr, countAggr);

			return stat;
		}

		//外側の「足し算、平均、最小、最大」用の式と、内側用のCount (W) 式を返します。
		private IDaxElement CreateOverFunExp(IDaxElement filterExpression,
			IEnumerable<IDaxElement> calcFilters,
			bool needPartitionBy,
			IDaxElement expression = null,
			string aggrTypeStr = null,
			string overFunType = null,
			IDaxElement frameExp = null)
		{
			// 非集計次元にはDIVIDE BYが含まれていない
			var dividedColumns = needPartitionBy ? null : CalcValue.DivideBy.Columns;
			//上側
			var calculateExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE", null);
			// An explicit overFunType wins; otherwise the name comes from the options'
			// accumulation type mapped to a computational method.
			var overFunExp = _calcValueBuilder.GetWindowFun(overFunType ?? Helper.GetWindowFunctionName(Helper.ConvertAccumulationTypeToComputationalMethodType(CalcValue.Options.AccumulationType)));

			// When not partitioning, GetTable receives the DivideBy columns; when partitioning it
			// receives null and the columns go to PARTITIONBY instead.
			var calculateTableExp = _calcValueBuilder.GetTable(dividedColumns, filterExpression, calcFilters, aggrTypeStr);

			// Appends a name/expression pair for each ordering dimension to the window's table;
			// GetOrderBy orders by column expressions of those same dimensions.
			Helper.AddRelationAndElements(calculateTableExp, GetAccumulationWindowFunctionOrderByFormulaNameAndExpressions().ToArray());

			// Callers pass the constant 1 to count rows; otherwise the builder supplies the inner
			// expression for aggrTypeStr.
			expression = expression ?? _calcValueBuilder.GetInnerExpression(aggrTypeStr);
			var partitionByExp = needPartitionBy ? _calcValueBuilder.GetPartitionBy(CalcValue.DivideBy.Columns) : null;
			var orderByExp = GetOrderBy();
			// Children go in the order table, inner expression, partition, order, frame;
			// partitionByExp, orderByExp and frameExp can each be null here.
			Helper.AddRelationAndElements(overFunExp, calculateTableExp, expression, partitionByExp, orderByExp, frameExp);
			Helper.AddRelationAndElements(calculateExp, overFunExp);

			return calculateExp;
		}

		private IDaxElement GetOrderBy()
		{
			// Returns null when nothing is left to order by: when the model has no dimensions, or
			// for a running value whose dimensions are all DivideBy columns.
			var orderByValues = GetAccumulationWindowFunctionOrderByFormulaColumnExpressions();
			if (orderByValues.Count == 0)
			{
				return null;
			}

			var orderByElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy", null);
			Helper.AddRelationAndElements(orderByElement, new List<IDaxElement>[] { orderByValues });
			return orderByElement;
		}

		private List<IDaxElement> GetAccumulationWindowFunctionOrderByFormulaNameAndExpressions()
		{
			List<IDaxElement> elements = new();

			// Dimensions matching a DivideBy column exactly are skipped, since those columns
			// partition or group the window instead of ordering it.
			var divideByColumns = CalcValue.DivideBy.Columns;
			var dimensions = Model.Dimensions;
			// A null Dimensions list yields an empty list.
			if (dimensions != null)
			{
				// The pairs are flattened into alternating elements, e.g. dimensions A and B give
				// [nameA, exprA, nameB, exprB]; expressions are built relative to the value's
				// table.
				var dimensionExpressions = dimensions
					.Where(x => !divideByColumns.Any(y => Helper.ColumnExactEqual(x.Column, y)))
					.SelectMany(x =>
					{
						var dimension = new OrderBuilderHasCalcDimensions(x, Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
						var name = dimension.GetName();
						var expression = dimension.GetExpression(CalcValue.Value.Column.TableName);

						return new List<IDaxElement>() { name, expression };
					});

				elements.AddRange(dimensionExpressions);
			}

			return elements;
		}

		private List<IDaxElement> GetAccumulationWindowFunctionOrderByFormulaColumnExpressions()
		{
			List<IDaxElement> elements = new();

			var divideByColumns = CalcValue.DivideBy.Columns;
			var dimensions = Model.Dimensions;
			if (dimensions != null)
			{
				// Uses the same filter as the name/expression list, so each order column belongs
				// to a dimension whose pair CreateOverFunExp added to the table.
				var dimensionColumnExpressions = dimensions
					.Where(x => !divideByColumns.Any(y => Helper.ColumnExactEqual(x.Column, y)))
					.Select(x =>
					{
						var dimension = new OrderBuilderHasCalcDimensions(x, Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
						return dimension.GetColumnExpression();
					});

				elements.AddRange(dimensionColumnExpressions);

				// A moving value with no remaining dimension still gets an ORDERBY for its ROWS
				// frame: first the DivideBy columns, or, when there are none, the value itself.
				if (elements.Count == 0 && IsMovingCalcValue())
				{
					// Null or empty DivideBy columns take the else branch.
					if (divideByColumns?.Any() ?? false)
					{
						// ensure result is correct, until we could have better approach
						var divideByExpressions = divideByColumns.Select(column =>
						{
							string orderByColumnExpression = ExtraInfoHandler.ColumnHandleExtraInfoText(column);
							return new DaxExpressionElement(JsonDaxExpressionType.Column, orderByColumnExpression, null);
						});

						elements.AddRange(divideByExpressions);
					}
					else
					{
						// Value's full name with a null suffix, wrapped as a column reference.
						var value = Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value), null);
						var columnExpression = new DaxExpressionItem(value, DaxExpressionType.Unknown, null);
						elements.Add(new DaxExpressionElement(JsonDaxExpressionType.Column, columnExpression, null));
					}
				}
			}

			return elements;
		}

		//合計以外に使う、Union All用のテーブル式を返します。
		private IDaxElement CreateTableForUnionAll(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy,
			string aggrTypeStr = null,
			string overFunType = null,
			IDaxElement frameExp = null)
		{
			//カラム名
			var overFunPropColumnName = new DaxNameElement(JsonDaxNameType.Table_Column_Exact, Helper.QuoteName(GetInnerOverExpressionWithoutQuote(GetAccumulationType(), aggrTypeStr, overFunType), "\""), null);
			// The column name and its window value use the same kind, aggrTypeStr and overFunType
			// that BuildMovingExcludingNormalCase uses in its SUMX references, so both places must
			// change together.
			var overFunProp = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, overFunType: overFunType, aggrTypeStr: aggrTypeStr, frameExp: frameExp);

			// The count column swaps COUNTW in for overFunType, so its name differs from the value
			// column's even when everything else matches.
			var countNameString = Helper.QuoteName(GetInnerOverExpressionWithoutQuote(GetAccumulationType(), aggrTypeStr, "COUNTW"), "\"");
			var countName = new DaxNameElement(JsonDaxNameType.Table_Column_Exact, countNameString, null);

			var exp1 = new DaxExpressionElement(JsonDaxExpressionType.Constant, 1, null);
			// Rows present in this half-frame, counted as COUNTW of the constant 1.
			var count = CreateOverFunExp(filterExpression, calcFilters, needPartitionBy, exp1, aggrTypeStr, "COUNTW", frameExp);

			// ROW function cannot referance column, we use SUMMARIZE function to calculate measure
			var statSummarize = new DaxExpressionElement(JsonDaxExpressionType.Function, "SUMMARIZE", null);

			var dimensions = this.Model.Dimensions;
			// With dimensions, SUMMARIZE yields one row per group-by combination over the filtered
			// table; without them, ROW yields a single row.
			if (dimensions?.Any() == true)
			{
				// The filter and calc filters apply to the SUMMARIZE source here, as well as
				// inside each window expression.
				var calculateTable = Helper.CreateCalculateTable(ExtraInfoHandler.CreateAddColumnsOrSelectAttributes(), filterExpression, calcFilters);
				Helper.AddRelationAndElements(statSummarize, calculateTable);

				var dimensionBuilder = new DimensionDaxBuilderSummarize(this.Model, this.CustomAttributes, this.GlobalFilter, this.ExtensionInfo, this.LoggerFactory, this.ModelContext);
				var dimensionColumns = dimensionBuilder.GetAllGroupByColumns();
				Helper.AddRelationAndElements(statSummarize, dimensionColumns);

				// After the group-by columns come the name/expression pairs, value column first,
				// then count column.
				Helper.AddRelationAndElements(statSummarize, overFunPropColumnName, overFunProp, countName, count);

				return statSummarize;
			}
			else
			{
				var statRow = new DaxExpressionElement(JsonDaxExpressionType.Function, "ROW", null);
				Helper.AddRelationAndElements(statRow, overFunPropColumnName, overFunProp, countName, count);

				return statRow;
			}
		}

		//内側のOver系（エクセルの場合）の物理カラム名、SUMW、COUNT(W)等の定数合体の式で、Aliasを利用しない場合、一旦[ ]で囲まないものを返します。
		//filterExpressionを含む場合と含まない場合
		private string GetInnerOverExpression(AccumulationCalcValueType accType, string aggrType = null, string overFunType = null)
		{
			// Bracketed form, used as the column reference inside SUMX.
			return $"[{GetInnerOverExpressionWithoutQuote(accType, aggrType, overFunType)}]";
		}

		private string GetInnerOverExpressionWithoutQuote(AccumulationCalcValueType accType, string aggrType = null, string overFunType = null)
		{
			var tableName = CalcValue.Value.Column.TableName;
			var columnName = CalcValue.Value.Column.ColumnId;
			// aggrType overrides the value's own X aggregation string.
			var computationString = aggrType ?? Helper.GetAggregationStringX(CalcValue.Value.AggregationType);

			// no mdx_name and mdx_property_name of subtype, maybe OK
			if (CalcValue.Value.Column.SubColumnType == SubColumnTypeEnum.None)
			{
				// E.g. table T, column C, aggrType SUMX, overFunType SUMW and kind
				// MovingExcludingAvgOnAvg_PartitionBy give
				// T___C___SUMX___SUMW___MovingExcludingAvgOnAvg_PartitionBy; a null overFunType
				// leaves an empty segment, as in
				// T___C___SUMX______MovingExcludingNormal_PartitionBy.
				return $"{tableName}{"___"}{columnName}{"___"}{computationString}{"___"}{overFunType}{"___"}{accType}";
			}
			else
			{
				// The sub-column type text is appended straight after the column id, with no
				// separator.
				return $"{tableName}{"___"}{columnName}{Helper.GetSubType(CalcValue.Value.Column.SubColumnType)}{"___"}{computationString}{"___"}{overFunType}{"___"}{accType}";
			}
		}
		protected DivideTypeEnum GetDivideType()
		{
			return CalcValue.DivideBy.Type;
		}

		protected bool ISAfterCalcFilter()
		{
			return CalcValue.Options.AfterCalcFilter;
		}

		//平均の平均計算かどうかを返します。
		private bool IsAvgOnAvgCase()
		{
			// Both conditions are required; an AVG value with another accumulation type, or
			// AVGION_AVG on a non-AVG value, takes the normal case.
			return CalcValue.Value.AggregationType == ComputationalMethodEnum.AVG && CalcValue.Options.AccumulationType == AccumulationTypeEnum.AVGION_AVG;
		}

		//Runningの計算かどうかを返します。
		private bool IsRunningCalcValue()
		{
			// Running means both sentinels together; a pair with only one sentinel counts as
			// moving.
			return CalcValue.Options.Next == int.MaxValue && CalcValue.Options.Previous == int.MinValue;
		}

		//Movingの計算かどうかを返します。
		private bool IsMovingCalcValue()
		{
			return !IsRunningCalcValue();
		}

		//前後を含むMovingのカウントを返します。
		private int GetIncludingMovingCount()
		{
			// E.g. Previous 3 and Next 0 give 4 rows, the current row included.
			return CalcValue.Options.Previous + 1 + CalcValue.Options.Next;
		}

		//前後を除くMovingのカウントを返します。
		private int GetExcludingMovingCount()
		{
			// E.g. Previous 3 and Next 2 give 5 rows, with the current row left out.
			return CalcValue.Options.Previous + CalcValue.Options.Next;
		}

		//前後を除くMoving計算かどうかを返します。
		private bool IsExcludingMovingCalcValue()
		{
			// Include false selects the excluding form.
			return !CalcValue.Options.Include && IsMovingCalcValue();
		}

		private bool IsIncludingMovingCalcValue()
		{
			return CalcValue.Options.Include && IsMovingCalcValue();
		}

		private int GetMovingCalcValuePrevious()
		{
			return CalcValue.Options.Previous;
		}

		private int GetMovingCalcValueNext()
		{
			return CalcValue.Options.Next;
		}

		//Accumlationの種類を返します。
		private AccumulationCalcValueType GetAccumulationType()
		{
			// The checks run in the order running, including moving, excluding moving, each split
			// on IsAvgOnAvgCase; GetName and GetExpression both depend on this result.
			if (IsRunningCalcValue())
			{
				if (!IsAvgOnAvgCase())
				{
					return AccumulationCalcValueType.RunningNormal_PartitionBy;
				}
				else
				{
					return AccumulationCalcValueType.RunningAvgOnAvg_PartitionBy;
				}
			}
			else if (IsMovingCalcValue())
			{
				if (IsIncludingMovingCalcValue())
				{
					if (!IsAvgOnAvgCase())
					{
						return AccumulationCalcValueType.MovingIncludingNormal_PartitionBy;
					}
					else
					{
						return AccumulationCalcValueType.MovingIncludingAvgOnAvg_PartitionBy;
					}
				}
				else if (IsExcludingMovingCalcValue())
				{
					if (!IsAvgOnAvgCase())
					{
						return AccumulationCalcValueType.MovingExcludingNormal_PartitionBy;
					}
					else
					{
						return AccumulationCalcValueType.MovingExcludingAvgOnAvg_PartitionBy;
					}
				}
			}

			//それ以外はエラーにする
			throw Exceptions.CalcValueTypeNotSupported();
		}

		private ICalcValueBuilder SwitchCalcValueBuilder()
		{
			// Always a summarize-based builder, given the shared context plus CalcValue.Value, so
			// CalcValue must be assigned first.
			return new CalcValueBuilderBaseSummarize(this.Model, this.CustomAttributes, this.GlobalFilter, this.ExtensionInfo, this.CalcValue.Value, LoggerFactory, ModelContext);
		}
	}
}
