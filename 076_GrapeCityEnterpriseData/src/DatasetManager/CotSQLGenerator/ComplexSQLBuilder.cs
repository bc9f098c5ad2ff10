/*
 * Builds one SQL statement for a pivot model as a chain of WITH subqueries, where each pipeline
 * step registers a subquery tagged with a business type. Later steps find their source by looking
 * up that tag. GenerateComplexSQL stores the model, metadata, filters and extension info in
 * fields, rebuilds both helpers, and runs the steps in a fixed order before rendering everything
 * registered. The first steps produce an extend table over the source table with one shifted
 * column per date offset, then filter tables, then a context table grouped by the dimensions. A
 * RelatedInfo key and a random alias suffix tie each shifted column to its own offset filter
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;

#nullable enable
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// 设计上由于 CMDQ 用到的只有 Result 结果的 SQL，但是 SWDP 等应用用到了各个中间阶段的 SQL，所以中间结果的 SQL 也需要输出。
    /// 因此构建时，不是构建成一个单一 SQL 再分割，而是构建每一步的结果 SQL，再通过 WITH 呈现。
    /// 中间步骤的构建可以通过外部参数进行裁剪,防止生成一堆用不到的子查询。
    /// </summary>
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// Both helpers are rebuilt from the metadata and extension info at the start of every
        /// GenerateComplexSQL call, so they always describe the cube currently being built.
        /// </summary>
        private PivotModelSQLBuilderHelper _complexHelper;
        private CommomBuilderHelper _commomHelper;
        private PivotModel _model;
        /// <summary>
        /// where上下文决定对应唯一的一个模型对应的WITH的逻辑结果表或者数据表
        /// </summary>
        private ICotMeta _metaData;
        /// <summary>
        /// 全局过滤作为一个上下文，决定以此上下文为context的模型的多个中间子查询
        /// </summary>
        private FilterTree? _globalFilters;
        /// <summary>
        /// Stored exactly as passed, so it is null when the caller gives no extension info; it is
        /// forwarded to the dimension conversions in CreateContextTable.
        /// </summary>
        private IReadOnlyDictionary<string, object> _extensionInfo;

        /// <summary>
        /// 这个模型对应的子查询是可裁减，可以被单独抽离成其他方法生成的SQL，不一定使用此方法的实例来构造SQL。
        /// </summary>
        /// <param name="model">数据透视的数据模型</param>
        /// <param name="metaData">被作为数据集而被构建的补充立方体的元数据</param>
        /// <param name="globalFilters">此数据透视所对应的数据集作为上下文，在此上下文内的数据内容都符合过滤上下文,并按照一定的规定生成的SQL</param>
        /// <param name="contextWhere">上下文的where主要用于设置各种权限和条件</param>
        /// <param name="extensionInfo">物化扩展字典,key为物化名称,value为详情,通过此为TableManagerProvider提供实际使用的物化扩展表名称</param>
        public string GenerateComplexSQL(PivotModel model, ICotMeta metaData, FilterTree? globalFilters, string? contextWhere = null, IReadOnlyDictionary<string, object>? extensionInfo = null)
        {
            // Every call overwrites this per-build state, and the pipeline methods read these
            // fields instead of taking parameters, so an instance carries the state of one build
            // at a time and two overlapping calls on one instance would share it.
            _extensionInfo = extensionInfo;
            _model = model;
            _metaData = metaData;
            _globalFilters = globalFilters;
            _complexHelper = new PivotModelSQLBuilderHelper(metaData, extensionInfo);
            _commomHelper = new CommomBuilderHelper(metaData, extensionInfo);

            #region 主流程中的callback方法

            // The order matters because each step finds its source subquery by business type among
            // those already registered; the filter table reads the Extened entry and the context
            // table reads the Filter entry, so running a step before its source makes that lookup
            // return null.
            CreateExtendTable(contextWhere);
            CreateFilterTables();
            CreateContextTables();
            CreateFirstTables();

            JoinFirstTablesToContextTable();// first 表和 context 表join在一起，体现出其基本数据。

            CreateSortTables();
            CreateOrderTables();
            JoinOrderTablesToContextTable();// order 表和 context 表 join 在一起。

            LeftJoinOffsetTablesToContextTables(); // Offset 表和 Context 表 left join 在一起。

            CreateGroupTables();
            JoinGroupTablesToContextTable();//aggregation 表和 context 表 join 在一起，体现出其聚合计算的基本数据。

            AppendCalcFieldOnContextTablePipeline();

            CreateGroupFilterTable(); //基于新生成的含有计算项的context表进行过滤。
            JoinGroupFilterTableToContextTable();

            ReduceRowsOnContextTable();

            // Calculated fields, the inner join with the filter table and the group tables are
            // built a second time, with the flag set to true, after the row reduction step.
            AppendCalcFieldOnContextTablePipeline(true);
            CreateConextTableInnerJoinFilterTable();
            CreateGroupTables(true);
            JoinGroupTablesToContextTable(true);

            #endregion

            HandleSpecialCases();
            CreateResultSQL();
            // Every subquery added through AddWithClause above is collected in _management, and
            // its rendered SQL is the method's result.
            return _management.ToSQL();
        }

        #region pipeline callback method

        /// <summary>
        /// 产生一个代表原始数据的子查询，应该为第一个子查询。
        /// </summary>
        /// <param name="contextWhere"></param>
        private void CreateExtendTable(string? contextWhere)
        {
            // The extend table selects every source column, restricted by the context condition,
            // and appends one shifted date column per DateOffset calc value; the filter stages
            // read from it.
            var tableName = this._metaData.QuotedSchemaAndName;
            //1.原始表
            SQLSelectQuery extendTable = new SQLSelectQuery();
            extendTable.SelectItems.Add(new Item { QuotedExpr = "*" });

            #region 正常逻辑,但是因为sys引擎的分组表达式不能重复，先使用绕过逻辑

            var hasDateOffSets = _model.CalcValues != null && _model.CalcValues.Any(x => x.Type.Equals(CalculationTypeEnum.DateOffset));
            if (hasDateOffSets)
            {
                var dateCalcValues = _model.CalcValues!.Where(x => x.Type.Equals(CalculationTypeEnum.DateOffset)).Select(x => x as DateOffsetValue).ToList();
                for (int i = 0; i < dateCalcValues.Count; i++)
                {
                    var dateCalcValue = dateCalcValues[i];
                    var columnId = dateCalcValue!.Options.Subdate.ColumnId;
                    var subcolumnType = dateCalcValue.Options.Subdate.SubColumnType;
                    var offset = dateCalcValue.Options.Offset;

                    // A positive offset shifts backwards and any other value shifts forwards:
                    // offset 2 gives '- INTERVAL 2', offset -3 gives '+ INTERVAL 3'.
                    int offsetNumber = Math.Abs(offset);
                    string offsetOperatorString = offset > 0 ? "-" : "+";
                    int offsetInterval = offsetNumber;
                    string quotedExpr = Quote(columnId);
                    var originalExpr = columnId;

                    //如果此列是DateTime,那么将表达式替换为如下的形式, 如果之前已经有 case了说明这个逻辑应该已经实现了
                    var logicType = _commomHelper.GetCotColumnLogicalDataType(columnId);
                    // DateTime columns are compared against a timestamp literal and other columns
                    // against a date literal; the '-1-1-1' value is turned into NULL before the
                    // interval arithmetic so that value is never shifted.
                    var dateTypeString = logicType == ColumnLogicalDataType.DateTime ? "timestamp" : "date";
                    var nullConvertedColumn = $"case when {Quote(columnId)}={dateTypeString}'-1-1-1' then null else {Quote(columnId)} end";

                    // The parse and format functions follow the same date or timestamp choice, so
                    // the month truncation below keeps the column's type.
                    var str_to_timestamp = dateTypeString.Equals("timestamp") ? "sys.str_to_timestamp" : "sys.str_to_date";
                    var timestamp_to_str = dateTypeString.Equals("timestamp") ? "sys.timestamp_to_str" : "sys.date_to_str";

                    var specialCaseWhichNeedExactDatetime = new List<SubColumnTypeEnum>
                    {
                        SubColumnTypeEnum.DATE,
                        SubColumnTypeEnum.DAY,
                        SubColumnTypeEnum.WEEK,
                        SubColumnTypeEnum.SECOND,
                        SubColumnTypeEnum.HOUR,
                        SubColumnTypeEnum.MINUTE,
                        SubColumnTypeEnum.USWEEK,
                    };

                    // When any dimension uses a fine-grained part (date, day, week, hour, minute,
                    // second or US week), month and quarter shifts keep the exact value instead of
                    // first truncating it to the first day of the month.
                    bool noNeedToUseNullTran = _model.Dimensions?.Any(x => specialCaseWhichNeedExactDatetime.Contains(x.Column.SubColumnType)) == true;

                    switch (subcolumnType)
                    {
                        // A quarter is shifted as three months: offset 2 on a QUARTER column
                        // becomes INTERVAL '6' MONTH.
                        case SubColumnTypeEnum.QUARTER:
                            offsetInterval = offsetNumber * 3;
                            subcolumnType = SubColumnTypeEnum.MONTH;
                            // The unquoted form snaps the raw column to the first day of its month
                            // by formatting it as year-month, appending '-01' and parsing it back.
                            // The quoted form does the same on the NULL-converted column unless
                            // exact values are kept.
                            originalExpr = $"{str_to_timestamp}(sys.concat({timestamp_to_str}({columnId}, '%Y-%m'), '-01'), '%Y-%m-%d')";
                            quotedExpr = noNeedToUseNullTran
                                ? nullConvertedColumn
                                : $"{str_to_timestamp}(sys.concat({timestamp_to_str}({nullConvertedColumn}, '%Y-%m'), '-01'), '%Y-%m-%d')";
                            break;
                        case SubColumnTypeEnum.MONTH:
                            originalExpr = $"{str_to_timestamp}(sys.concat({timestamp_to_str}({columnId}, '%Y-%m'), '-01'), '%Y-%m-%d')";
                            quotedExpr = noNeedToUseNullTran
                                ? nullConvertedColumn
                                : $"{str_to_timestamp}(sys.concat({timestamp_to_str}({nullConvertedColumn}, '%Y-%m'), '-01'), '%Y-%m-%d')";
                            break;
                        // A US week is shifted as seven days: offset -1 becomes '+ INTERVAL 7
                        // DAY'.
                        case SubColumnTypeEnum.USWEEK://周（美国口径）和年月日3者的平移和差都是使用Interval,但是使用了相同的计算方式，所以USWEEK需要特殊处理-Week需要转换为day逻辑
                            offsetInterval = offsetNumber * 7;
                            subcolumnType = SubColumnTypeEnum.DAY;//将逻辑转为天就行
                            quotedExpr = nullConvertedColumn;
                            break;
                        default://年等
                            quotedExpr = nullConvertedColumn;
                            break;
                    }
                    // The random numeric suffix keeps aliases apart even when two offsets use one
                    // column; CreateFilterOffsetTables later uses the text after the last
                    // underscore of this alias to name its own table.
                    var alias = $"{columnId}_OFFSET{new Random().Next()}";
                    // With no sub column type no interval is applied. Otherwise the unquoted
                    // expression is the shifted value, and the quoted one wraps the shift so that
                    // a NULL result becomes the '-1-1-1' literal again.
                    var expr = subcolumnType == SubColumnTypeEnum.None ? originalExpr : $"{originalExpr} {offsetOperatorString} INTERVAL '{offsetInterval}' {subcolumnType} ";
                    var quotedTempExpr = $"{quotedExpr} {offsetOperatorString} INTERVAL '{offsetInterval}' {subcolumnType} ";
                    var relatedInfo = $"case when {quotedTempExpr} is null then {dateTypeString}'-1-1-1' else {quotedTempExpr} end ";
                    var quotedAlias = subcolumnType == SubColumnTypeEnum.None ? quotedExpr : relatedInfo;

                    // RelatedInfo is the key CreateFilterOffsetTables uses to locate this column
                    // again, taking the first select item whose key matches.
                    extendTable.SelectItems.Add(new Item
                    {
                        RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(dateCalcValue),
                        DimensionType = DimensionType.Offset,
                        Alias = alias,
                        Expr = expr,
                        QuotedExpr = quotedAlias,
                        QuotedAlias = Quote(alias),
                    });
                }
            }

            #endregion

            extendTable.From = new Item { QuotedExpr = tableName };
            // A null or empty context condition adds no WHERE clause.
            if (!string.IsNullOrEmpty(contextWhere))
                extendTable.Where = new Item { QuotedExpr = contextWhere ?? "" };

            AddWithClause(extendTable, BusinessType.Extened);
        }

        /// <summary>
        /// Gathers the distinct column ids referenced by dimensions, by plain Filter items of the
        /// model filters, by calc values, and by calc filters whose DivideBy is a Calculation. A
        /// null section contributes nothing, and model Values are not included.
        /// </summary>
        private List<string> GetAllUsedColumnNames()
        {
            var list = new List<string>();

            var dimensions = _model.Dimensions?.Select(x => x.Column.ColumnId).ToList();
            var values = _model.Filters?.GetItems()?.Where(x => x is Filter).SelectMany(x => (x as Filter).Columns).Select(x => x.ColumnId).ToList();
            var calcValues = _model.CalcValues?.SelectMany(GetCalcValueUsedColumns).ToList();
            var calcFilters = _model.CalcFilters?.Where(x => x.DivideBy.Type == DivideTypeEnum.Calculation).SelectMany(x => x.DivideBy.Columns.Select(y => y.ColumnId)).ToList();
            list.AddRange(dimensions ?? new List<string>());
            list.AddRange(values ?? new List<string>());
            list.AddRange(calcValues ?? new List<string>());
            list.AddRange(calcFilters ?? new List<string>());
            return list.Distinct().ToList();
        }

        /// <summary>
        /// Only identity, accumulation, aggregation, percent and rank values divided by a
        /// Calculation report their divide-by columns; any other calc value, including a date
        /// offset, yields an empty list.
        /// </summary>
        private List<string> GetCalcValueUsedColumns(ICalcValue calcValue)
        {
            if (calcValue is IdentityValue identityValue && identityValue.DivideBy.Type == DivideTypeEnum.Calculation)
                return identityValue.DivideBy.Columns.Select(x => x.ColumnId).ToList();
            if (calcValue is AccumulationValue accumulationValue && accumulationValue.DivideBy.Type == DivideTypeEnum.Calculation)
                return accumulationValue.DivideBy.Columns.Select(x => x.ColumnId).ToList();
            if (calcValue is AggregationValue aggregationValue && aggregationValue.DivideBy.Type == DivideTypeEnum.Calculation)
                return aggregationValue.DivideBy.Columns.Select(x => x.ColumnId).ToList();
            if (calcValue is PercentValue percentValue && percentValue.DivideBy.Type == DivideTypeEnum.Calculation)
                return percentValue.DivideBy.Columns.Select(x => x.ColumnId).ToList();
            if (calcValue is RankValue rankValue && rankValue.DivideBy.Type == DivideTypeEnum.Calculation)
                return rankValue.DivideBy.Columns.Select(x => x.ColumnId).ToList();
            return new List<string>();
        }

        /// <summary>
        /// Keeps only the used columns whose logical type is Date or DateTime and pairs each with
        /// that type; the type lookup is repeated for each check.
        /// </summary>
        private List<(string name, ColumnLogicalDataType logicalDataType)> GetAllDateOrTimestampColumns()
        {
            var usedColumnIdsByTable = GetAllUsedColumnNames();
            return usedColumnIdsByTable
                .Where(x => _commomHelper.GetCotColumnLogicalDataType(x) == ColumnLogicalDataType.Date ||
                            _commomHelper.GetCotColumnLogicalDataType(x) == ColumnLogicalDataType.DateTime)
                .Select(x => (name: x, logicalDataType:_commomHelper.GetCotColumnLogicalDataType(x)))
                .ToList();
        }

        /// <summary>
        /// 产生一个根据过滤条件进行过滤后的结果表。这个结果表应该为之后所有Context的上下文
        /// </summary>
        private void CreateFilterTables()
        {
            // The plain filter table is built before the offset filter tables, and both read from
            // the extend table.
            CreateFilterTable();
            CreateFilterOffsetTables();
        }

        private void CreateFilterTable()
        {
            // Requires CreateExtendTable to have run, since the filter table selects from the
            // extend subquery's alias.
            var original = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Extened).FirstOrDefault();
            SQLSelectQuery filterTable = new SQLSelectQuery();
            filterTable.SelectItems.Add(new Item { QuotedExpr = "*" });
            filterTable.From = new Item { QuotedExpr = original.Alias };

            // Model and global filters are combined: both present gives '(model) AND (global)',
            // one present gives that one alone, and none gives no WHERE, so every extend row
            // passes.
            var condition = _complexHelper.ParseWhere(_model.Filters);
            var globalWhere = _complexHelper.ParseWhere(_globalFilters);
            if (!string.IsNullOrEmpty(condition))
            {
                if (!string.IsNullOrEmpty(globalWhere))
                {
                    filterTable.Where = new Item { QuotedExpr = $"({condition}) AND ({globalWhere}) " };
                }
                else
                {
                    filterTable.Where = new Item { QuotedExpr = $"{condition} " };
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(globalWhere))
                {
                    filterTable.Where = new Item { QuotedExpr = $"{globalWhere} " };
                }
            }

            AddWithClause(filterTable, BusinessType.Filter);
        }

        private void CreateFilterOffsetTables()
        {
            // Builds one filter table per DateOffset calc value, each reading the extend table
            // rather than the filter table.
            var original = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Extened).FirstOrDefault();

            //生成平移条件的表
            var hasDateOffSets = _model.CalcValues != null && _model.CalcValues.Any(x => x.Type.Equals(CalculationTypeEnum.DateOffset));
            if (hasDateOffSets)
            {
                var dateCalcValues = _model.CalcValues!.Where(x => x.Type.Equals(CalculationTypeEnum.DateOffset)).Select(x => x as DateOffsetValue).ToList();
                for (int i = 0; i < dateCalcValues.Count; i++)
                {

                    var dateCalcValue = dateCalcValues[i];

                    SQLSelectQuery filterOffsetTable = new SQLSelectQuery();
                    filterOffsetTable.SelectItems.Add(new Item { QuotedExpr = "*" });
                    filterOffsetTable.From = new Item { QuotedExpr = original.Alias };

                    // The offset column is found by the RelatedInfo key written in
                    // CreateExtendTable, and its alias is passed when the filters are parsed for
                    // this calc value.
                    var alias = original.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(dateCalcValue))).FirstOrDefault().Alias;
                    var subcolumnType = dateCalcValue.Options.Subdate.SubColumnType;
                    bool noNeedToUseNullTran = true;
                    if (noNeedToUseNullTran)
                    {
                        // Same combination rule as CreateFilterTable: both conditions are joined
                        // with AND, one is used alone, and none leaves the table unfiltered.
                        var condition = _complexHelper.ParseWhere(_model.Filters, alias, dateCalcValue);
                        var globalWhere = _complexHelper.ParseWhere(_globalFilters, alias, dateCalcValue);
                        if (!string.IsNullOrEmpty(condition))
                        {
                            if (!string.IsNullOrEmpty(globalWhere))
                            {
                                filterOffsetTable.Where = new Item { QuotedExpr = $"({condition}) AND ({globalWhere}) " };
                            }
                            else
                            {
                                filterOffsetTable.Where = new Item { QuotedExpr = $"{condition} " };
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(globalWhere))
                            {
                                filterOffsetTable.Where = new Item { QuotedExpr = $"{globalWhere} " };
                            }
                        }
                    }

                    var item = original.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(dateCalcValue))).FirstOrDefault();
                    // The table suffix comes from the offset column's alias:
                    // 'order_date_OFFSET1234' split on underscores ends with 'OFFSET1234', giving
                    // '_OFFSET1234'.
                    var identifier = "_" + item.Alias.Split("_").Last();

                    AddWithClause(filterOffsetTable, BusinessType.FilterOffset, identifier);
                }
            }
        }

        /// <summary>
        /// 产生context表，过滤掉没有实际意义的行
        /// </summary>
        private void CreateContextTables()
        {
            // The main context table is built first, then the context tables for the offsets.
            CreateContextTable();
            CreateContextOffsetTables();
        }

        private void CreateContextTable()
        {
            // Reads from the filter table, so CreateFilterTables must have run first.
            var original = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Filter).FirstOrDefault();
            //主表
            SQLSelectQuery contextTable = new SQLSelectQuery();

            // A null Dimensions array makes the comparison false, so the loop is skipped and the
            // context table has no dimension columns.
            for (int i = 0; i < _model.Dimensions?.Length; i++)
            {
                var column = _model.Dimensions[i].Column;
                // Each dimension is converted to its sub column expression, which yields the
                // alias, the unquoted expression and the quoted select and group aliases.
                var (expr, originalAlias) = _complexHelper.ConvertSubColumnTypeForContextTableWhenUsingUSWeek(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedExpr, out var dimensionAlias, _extensionInfo);
                // A year expression over the same column is built as well, so rows holding the
                // '-1' year marker can be detected below.
                _complexHelper.ConvertSubColumnType(column.ColumnId, SubColumnTypeEnum.YEAR, column.TimezoneOffset, out var yearExpr, out _, _extensionInfo);

                //同一列，在Context可能会被引用多次
                if (contextTable.SelectItems != null && !contextTable.SelectItems.Any(x => x.Alias.Equals(originalAlias)))
                {
                    // Dimensions that resolve to the same alias add only one select item and one
                    // GROUP BY entry. With a sub column type, a row whose year is -1 yields -1
                    // instead of the converted part; with None the expression is used unchanged.
                    var quotedTempExpr = column.SubColumnType != SubColumnTypeEnum.None ? $"case when {yearExpr} = -1 then -1 else  {quotedExpr} end" : quotedExpr;
                    contextTable.SelectItems.Add(new Item { DimensionType = DimensionType.Dimension, Expr = expr, Alias = originalAlias, QuotedExpr = quotedTempExpr, QuotedAlias = dimensionAlias });
                    contextTable.GroupByList.Add(new Item { DimensionType = DimensionType.GroupBy, QuotedExpr = dimensionAlias });
                    // Dimensions ordered by Chinese characters get a companion '_sort' column,
                    // also added to GROUP BY, so the grouped rows still carry the value used for
                    // sorting.
                    if (NeedToUseChineseCharacterOrder(_model.Dimensions[i]))
                    {
                        //用以纠正对应列的顺序，使得转换为对应汉字后的信息不会影响前端对应列的排序方式
                        contextTable.SelectItems.Add(
                            new Item
                            {
                                DimensionType = DimensionType.OrderBy,
                                Expr = expr + "_sort",
                                Alias = originalAlias + "_sort",
                                QuotedExpr = Quote(expr + "_sort"),
                                QuotedAlias = Quote(originalAlias + "_sort"),
                            }
                        );
                        contextTable.GroupByList.Add(new Item { DimensionType = DimensionType.GroupBy, QuotedExpr = Quote(originalAlias + "_sort") });
                    }
                }
            }

            //主表-和分组数据
            AddValues(contextTable, AggregationValueType.Value);
            // Plain values, values needed by calc values, and values needed by calc filters are
            // each added under their own aggregation kind.
            AddValuesForCalcValues(contextTable, AggregationValueType.ValueForCalcValue);

            AddValuesForCalcFilter(contextTable, AggregationValueType.ValueForCalcFilter);

            // With no dimensions, calc filters or calc values, and every value a COUNT (this also
            // holds when Values is empty but not null), the context table selects a constant 1 and
            // gets no FROM clause; otherwise it reads from the filter table.
            bool isContextablAddOne = (_model.Dimensions == null || _model.Dimensions?.Length == 0)
                && (_model.CalcFilters == null && _model.CalcValues == null
                && (_model.Values != null && _model.Values.All(x => x.AggregationType == AggregationMethodEnum.COUNT)));
            if (isContextablAddOne)
            {
                contextTable.SelectItems.Add(new Item
                {
                    QuotedExpr = "1",
                    Expr = "1"
                });
            }
            else
            {
                contextTable.From = new Item { QuotedExpr = original.Alias };
            }

            AddWithClause(contextTable, BusinessType.Context);
        }
        #endregion
    }
}
