/*
 * Builds DAX query elements for pivot columns, choosing between a plain table-column reference and
 * a generated expression according to flags in the extension-info dictionary. IsCalcColumn is the
 * central test, and the column-level methods apply it or the same flags to produce single
 * references and names. The table builders combine those into SELECTATTRIBUTES, SELECTCOLUMNS and
 * ADDCOLUMNS trees. CreateAddColumnsOrSelectAttributes is the top-level path: it picks the normal
 * or date-offset inner table builder and passes the result, with a base table name and related
 * table names, to Helper.UseDistinctFunctionOrNot. All state is set in the constructor and shared
 * by the methods, and each table builder creates its own DimensionDaxBuilderSummarize from that
 * same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Default IExtraInfoHandler whose methods are all virtual, so a derived handler can override
    /// one decision, such as IsCalcColumn, and the table builders pick it up because they call
    /// these methods on the current instance.
    /// </summary>
    internal class BaseExtraHandler : IExtraInfoHandler
    {
        #region Property

        /// <summary>
        /// String-keyed flags and settings. The column methods call TryGetValue on it with no null
        /// check, so it must be non-null for them, and flag values must be boxed bools because the
        /// (bool) cast throws on any other type.
        /// </summary>
        protected IReadOnlyDictionary<string, object> ExtensionInfo
        { get; set; }

        /// <summary>
        /// User-defined calculated column definitions, passed to Helper when a custom attribute is
        /// expanded into its expression and to every DimensionDaxBuilderSummarize created here.
        /// </summary>
        protected List<CustomAttributeExt> CustomAttributes
        { get; set; }

        protected FilterTree GlobalFilter
        { get; set; }

        protected PivotModel PivotModel
        { get; set; }

        protected ILogger Logger
        { get; }

        protected ILoggerFactory LoggerFactory
        {
            get; set;
        }

        protected GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IModelContext ModelContext
        { get; set; }

        #endregion Property

        #region Constructor

        /// <summary>
        /// Stores the given references as they are, without validation, so the caller's dictionary
        /// and list are shared with the handler.
        /// </summary>
        public BaseExtraHandler(IReadOnlyDictionary<string, object> extensionInfo, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, PivotModel model, ILoggerFactory loggerFactory, GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IModelContext modelContext)
        {
            this.ExtensionInfo = extensionInfo;
            this.CustomAttributes = customAttributes;
            this.GlobalFilter = globalFilter;
            this.PivotModel = model;
            this.LoggerFactory = loggerFactory;
            // The logger category is the runtime type, so derived handlers log under their own
            // name. With no factory, NullLogger lets the Logger calls below run without null
            // checks.
            this.Logger = loggerFactory?.CreateLogger(this.GetType()) ?? NullLogger.Instance;
            this.ModelContext = modelContext;
        }

        #endregion Constructor
        #region Method

        /// <summary>
        /// Returns the element that references a column. A custom attribute becomes a bare
        /// table-column reference only when USE_CALCULATED_COLUMN_AS_ORIGINAL is true, and
        /// otherwise its user-defined expression from CustomAttributes. Any other column becomes a
        /// subtype-qualified reference only when USE_EXTRACT_COLUMN_AS_ORIGINAL is true, and
        /// otherwise Helper builds its original column expression with the column filter enabled.
        /// </summary>
        public virtual IDaxElement ColumnHandleExtraInfoExpressionElement(Column column)
        {
            // A missing key counts as false.
            var useCalcColumn = ExtensionInfo.TryGetValue("USE_CALCULATED_COLUMN_AS_ORIGINAL", out var value) && (bool)value;
            var useExtraColumn = ExtensionInfo.TryGetValue("USE_EXTRACT_COLUMN_AS_ORIGINAL", out var extractValue) && (bool)extractValue;

            if (column.IsCustomAttribute)
            {
                var column1 = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, Helper.CreateTableColumnNameWithoutSubTypeExpressionText(column));
                return useCalcColumn ? column1 : Helper.GetUserDefinedCalculateColumnExpression(CustomAttributes, column);
            }
            else
            {
                var column2 = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, Helper.CreateTableColumnUnderSubTypeText(column));
                return useExtraColumn ? column2 : Helper.GetOriginalColumnExpressionElement(column, ExtensionInfo, useColumnFilter: true);
            }
        }

        /// <summary>
        /// useCNSort is accepted but never read. The text comes from ColumnHandleExtraInfoText, so
        /// calculated columns get the full-name form and all other columns get the subtype form.
        /// </summary>
        public virtual IDaxElement ColumnHandleExtraInfoExpressionElementOnlyName(Column column, bool isASC = true, bool useCNSort = false)
        {
            return Helper.CreateAttributeDaxExpressionElement(ColumnHandleExtraInfoText(column), isASC);
        }

        /// <summary>
        /// Makes the same choice as ColumnHandleExtraInfoExpressionElement but returns
        /// DaxExpressionItem values for the filter path. Custom attributes go through
        /// GetUserDefinedExpressionForFilter, and plain columns go through
        /// GetOriginalColumnExpression without the useColumnFilter argument.
        /// </summary>
        public virtual Modeling.Query.DAX.DaxExpressionItem ColumnHandleExtraInfoDaxExpression(Column column)
        {
            var useCalcColumn = ExtensionInfo.TryGetValue("USE_CALCULATED_COLUMN_AS_ORIGINAL", out var value) && (bool)value;
            var useExtraColumn = ExtensionInfo.TryGetValue("USE_EXTRACT_COLUMN_AS_ORIGINAL", out var extractValue) && (bool)extractValue;

            if (column.IsCustomAttribute)
            {
                var column1 = new Modeling.Query.DAX.DaxExpressionItem(Helper.CreateTableColumnNameWithoutSubTypeExpressionText(column), Modeling.Query.DAX.DaxExpressionType.Table_Column);
                return useCalcColumn ? column1 : Helper.GetUserDefinedExpressionForFilter(CustomAttributes, column);
            }
            else
            {
                var column2 = new Modeling.Query.DAX.DaxExpressionItem(Helper.CreateTableColumnUnderSubTypeText(column), Modeling.Query.DAX.DaxExpressionType.Table_Column);
                return useExtraColumn ? column2 : Helper.GetOriginalColumnExpression(column, ExtensionInfo);
            }
        }

        /// <summary>
        /// The naming follows IsCalcColumn rather than the flags directly. For example, with
        /// USE_EXTRACT_COLUMN_AS_ORIGINAL true, a Year-subtype column is not calculated, so it gets
        /// the subtype text.
        /// </summary>
        public virtual string ColumnHandleExtraInfoText(Column column)
        {
            return IsCalcColumn(column) ? Helper.CreateFullNameExpressionText(column) : Helper.CreateTableColumnUnderSubTypeText(column);
        }

        /// <summary>
        /// Uses the same text as ColumnHandleExtraInfoText, so overriding that method or
        /// IsCalcColumn also changes group-by names.
        /// </summary>
        public virtual IDaxElement ColumnHandleExtraInfoGroupByElement(Column column)
        {
            return Helper.CreateGroupByColumnNameElement(this.ColumnHandleExtraInfoText(column));
        }

        /// <summary>
        /// The branch depends on the offset's Subdate column, not on the argument. If Subdate is a
        /// custom attribute, the calculated-column flag chooses between a plain reference and the
        /// offset-aware user-defined expression. Otherwise, the Subdate column itself gets the
        /// offset expression. A different column becomes a plain subtype reference under
        /// USE_EXTRACT_COLUMN_AS_ORIGINAL, and otherwise falls back to its user-defined or original
        /// expression whatever the calculated-column flag says.
        /// </summary>
        public virtual IDaxElement DateOffsetValueHandleExtraInfoExpressionElement(Column column, DateOffsetValue dateOffset)
        {
            var useCalcColumn = ExtensionInfo.TryGetValue("USE_CALCULATED_COLUMN_AS_ORIGINAL", out var value) && (bool)value;
            var useExtraColumn = ExtensionInfo.TryGetValue("USE_EXTRACT_COLUMN_AS_ORIGINAL", out var extraValue) && (bool)extraValue;

            if (dateOffset.Options.Subdate.IsCustomAttribute)
            {
                var column1 = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, Helper.CreateTableColumnNameWithoutSubTypeExpressionText(dateOffset.Options.Subdate));
                return useCalcColumn ? column1 : Helper.GetUserDefinedCalculateColumnExpressionForDateOffsetValue(CustomAttributes, column.TimezoneOffset, column.SubColumnType, dateOffset, ExtensionInfo);
            }
            else
            {
                var column2 = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, Helper.CreateTableColumnUnderSubTypeText(dateOffset.Options.Subdate));
                // The offset is applied only to the column it targets.
                if (Helper.ColumnEqual(column, dateOffset.Options.Subdate))
                {
                    return Helper.GetDateOffsetValueExpressionElement(column.TimezoneOffset, column.SubColumnType, ExtensionInfo, dateOffset);
                }
                else if (useExtraColumn)
                {
                    return column2;
                }
                else
                {
                    return column.IsCustomAttribute
                        ? Helper.GetUserDefinedCalculateColumnExpression(CustomAttributes, column)
                        : Helper.GetOriginalColumnExpressionElement(column, ExtensionInfo, useColumnFilter: true);
                }
            }
        }

        /// <summary>
        /// Builds a SELECTATTRIBUTES node containing the base table first when one is given, then
        /// the columns, then otherColumn. A column is kept only if Helper.ExistColumnFilter accepts
        /// it against the base name, unless the no-need-check-path setting is on. otherColumn is
        /// never filtered. With no columns and no otherColumn, the node holds at most the base
        /// table.
        /// </summary>
        public virtual IDaxElement CreateSelectAttributes(IEnumerable<Column> columns = null, Column otherColumn = null, string baseTableName = null)
        {
            var noNeedCheckPath = Helper.GetNoNeedCheckPath(ExtensionInfo);
            var elements = new DaxTableElement(JsonTableType.Expression, "SELECTATTRIBUTES");
            var baseName = string.Empty;
            if (!string.IsNullOrEmpty(baseTableName))
            {
                //Calculate Table
                Helper.AddRelationAndElements(elements, new DaxTableElement(JsonTableType.TableName, baseTableName));
            }

            if (columns != null && columns.Any())
            {
                // Example: columns Sales[Region] and Product[Color] with no baseTableName give
                // baseName Sales, so Product[Color] is kept only if
                // ExistColumnFilter(ModelContext, Product[Color], "Sales") is true.
                baseName = string.IsNullOrEmpty(baseTableName) ? columns.FirstOrDefault().TableName : baseTableName;
                var targetColumns = noNeedCheckPath ? columns : columns.Where((Column column) =>
                {
                    return Helper.ExistColumnFilter(ModelContext, column, baseName);
                });
                // The Where filter is lazy and runs here through ToArray. Each kept column goes
                // through the overridable ColumnHandleExtraInfoExpressionElement.
                Helper.AddRelationAndElements(elements, targetColumns.Select(ColumnHandleExtraInfoExpressionElement).ToArray());

            }

            if (otherColumn != null)
            {
                Helper.AddRelationAndElements(elements, ColumnHandleExtraInfoExpressionElement(otherColumn));
            }

            return elements;
        }

        /// <summary>
        /// Builds SELECTCOLUMNS over baseTableName with one named column whose expression is the
        /// column's user-defined or original expression. A non-empty list is extended in place, so
        /// the caller sees the new pair last in its own list. A null or empty list is left
        /// untouched and replaced by a one-item list.
        /// </summary>
        public virtual IDaxElement CreateSelectColumns(string baseTableName, Column column, List<(IDaxElement, IDaxElement)> list = null)
        {
            var table = new DaxTableElement(JsonTableType.TableName, baseTableName);
            var selectColumn = Helper.CreateFullColumnNameElement(column);
            var expression = column.IsCustomAttribute
                ? Helper.GetUserDefinedCalculateColumnExpression(CustomAttributes, column)
                : Helper.GetOriginalColumnExpressionElement(column, ExtensionInfo, useColumnFilter: true);

            if (list != null && list.Any())
            {
                list.Add((selectColumn, expression));
                return Helper.CreateSelectColumns(table, list);
            }
            else
                return Helper.CreateSelectColumns(table, new List<(IDaxElement, IDaxElement)>() { (selectColumn, expression) });
        }

        /// <summary>
        /// A calculated column needs an expression, so it goes through SELECTCOLUMNS, while other
        /// columns are selected directly as attributes. A null target table falls back to the
        /// column's own table.
        /// </summary>
        public virtual IDaxElement CreateSelectAttributesOrSelectColumns(string targeTableName, Column column)
        {
            return IsCalcColumn(column)
                ? CreateSelectColumns(targeTableName ?? column.TableName, column)
                : CreateSelectAttributes(null, column, targeTableName ?? column.TableName);
        }

        /// <summary>
        /// For a calculated column, the extra pairs are merged into the SELECTCOLUMNS call, and
        /// extraList also gains the column's own pair. Otherwise the pairs are wrapped around the
        /// SELECTATTRIBUTES node as ADDCOLUMNS.
        /// </summary>
        public virtual IDaxElement CreateAddColumnsOrSelectColumns(string targeTableName, Column column, List<(IDaxElement, IDaxElement)> extraList)
        {
            return IsCalcColumn(column)
                ? CreateSelectColumns(targeTableName ?? column.TableName, column, extraList)
                : Helper.CreateAddColumns(CreateSelectAttributes(null, column, targeTableName ?? column.TableName), extraList);
        }

        /// <summary>
        /// With no dateOffset this uses CreateNormalCalculateTableInnerTable, and otherwise
        /// CreateDateOffsetCalculateTableInnerTable. Both report the base table and related table
        /// names, which are passed with the table to Helper.UseDistinctFunctionOrNot to produce the
        /// returned element. Both inner builders throw when they have nothing to select.
        /// </summary>
        public virtual IDaxElement CreateAddColumnsOrSelectAttributes(DateOffsetValue dateOffset = null, Column ohterColumn = null, string targetTableName = null, Column[] divideByGroupColumns = null)
        {
            var baseTableName = string.Empty;
            var otherTableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            IDaxElement table = null;
            IDaxElement selfTable = null;
            if (dateOffset == null)
            {
                selfTable = CreateNormalCalculateTableInnerTable(out var bName, out var otName, ohterColumn, targetTableName, divideByGroupColumns);
                baseTableName = bName;
                otherTableNames = otName;
            }
            else
            {
                selfTable = CreateDateOffsetCalculateTableInnerTable(out var bName, out var otName, dateOffset, ohterColumn, targetTableName, divideByGroupColumns);
                baseTableName = bName;
                otherTableNames = otName;
            }

            table = selfTable;
            // An ADDCOLUMNS node holding a single element is replaced by that element before the
            // distinct decision. Value is read without a null check.
            if (selfTable.Value.Equals("ADDCOLUMNS") && selfTable.Elements.Count == 1)
            {
                table = selfTable.Elements.First();
            }

            return Helper.UseDistinctFunctionOrNot(ModelContext, LoggerFactory, table, baseTableName, otherTableNames);
        }

        /// <summary>
        /// SUMMARIZE (
        ///     SELECTATTRIBUTES (
        ///         Sales[ProductId]
        ///     ),
        ///     ADDCOLUMNS
        ///         Products[category] AS [Products_category]
        ///     ),
        ///     ADDCOLUMNS (
        ///         Products[Supplier] AS [Products_Supplier]
        ///     )
        /// )
        /// ADDCOLUMNS (
        ///     SELECTATTRIBUTES (
        ///         [Orders] [Product_category]
        ///     ),
        ///     [Products_category],
        ///     IF ( NOT ( ISEMPTY ( 'Orders' ) ), 
        ///     MIN ( 'Orders' [Product_category] ) ),
        ///     [Products_Supplier],
        ///     IF ( NOT ( ISEMPTY ( 'Orders' ) ), MIN ( 'Orders' [Product_category] ) )
        /// )
        /// </summary>
        /// <param name="divideByGroupColumns">tableName can be range table in order to add attributes from other table.</param>
        public virtual IDaxElement CreateNormalCalculateTableInnerTable(out string baseTableName, out HashSet<string> otherTableNames, Column ohterColumn = null, string targetTableName = null, Column[] divideByGroupColumns = null)
        {
            // The group columns are divideByGroupColumns when non-empty, and otherwise the pivot
            // dimensions' columns. IsCalcColumn splits them into attributes, which are selected
            // directly, and dimensions, which DimensionDaxBuilderSummarize computes. otherColumn
            // joins the matching list unless a ColumnEqual column is already there.
            otherTableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // With null Dimensions and no divide columns, both lists come out empty instead of
            // throwing.
            var calcAttributes = (divideByGroupColumns == null || !divideByGroupColumns.Any() ? this.PivotModel.Dimensions?.Select(x => x.Column) : divideByGroupColumns)?.Where(x => !IsCalcColumn(x)).ToList() ?? new List<Column>();
            var calcDimensions = (divideByGroupColumns == null || !divideByGroupColumns.Any() ? this.PivotModel.Dimensions?.Select(x => x.Column) : divideByGroupColumns)?.Where(x => IsCalcColumn(x)).ToList() ?? new List<Column>();
            if (ohterColumn != null)
            {
                if (IsCalcColumn(ohterColumn))
                {
                    if (!calcDimensions.Any(x => Helper.ColumnEqual(x, ohterColumn)))
                    {
                        calcDimensions.Add(ohterColumn);
                    }
                }
                else
                {
                    if (!calcAttributes.Any(x => Helper.ColumnEqual(x, ohterColumn)))
                    {
                        calcAttributes.Add(ohterColumn);
                    }
                }
            }

            // Built before the branch, but unused in the dimensions-only branch. Its base table is
            // targetTableName, then otherColumn's table, and failing both, CreateSelectAttributes
            // uses the first attribute's table.
            var table = CreateSelectAttributes(calcAttributes, null, targetTableName ?? ohterColumn?.TableName);
            var dimensionBuilder = new DimensionDaxBuilderSummarize(this.PivotModel, this.CustomAttributes, this.GlobalFilter, this.ExtensionInfo, this.LoggerFactory, this.ModelContext);

            // Example: dimensions Sales[Region] (no subtype) and Orders[Date] (SubColumnType
            // Year), with no flags, give calcAttributes [Region] and calcDimensions [Date]. This
            // branch then returns ADDCOLUMNS over SELECTATTRIBUTES(Sales[Region]), adding the Year
            // column's name and expression.
            if (calcAttributes.Any() && calcDimensions.Any())
            {
                #region--calcAttributes.Any() && calcDimensions.Any()

                // The related tables come from both lists. Union removes exact duplicates, and the
                // case-insensitive set later merges names that differ only in case.
                var result = Helper.CreateAddColumns(table, calcDimensions.Select(column =>
                {
                    return (dimensionBuilder.GetName(column), dimensionBuilder.GetExpression(column));
                }).ToList());

                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? ohterColumn?.TableName, calcAttributes.Select(x => x.TableName).Union(calcDimensions.Select(x => x.TableName)));

                return result;

                #endregion
            }
            else if (calcAttributes.Any() && !(calcDimensions.Any()))
            {
                #region--calcAttributes.Any() && !(calcDimensions.Any())

                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? ohterColumn?.TableName, calcAttributes.Select(x => x.TableName));

                return table;

                #endregion
            }
            else if (!calcAttributes.Any() && calcDimensions.Any())
            {
                #region--!calcAttributes.Any() && calcDimensions.Any()

                // With no attributes there is no SELECTATTRIBUTES to extend, so SELECTCOLUMNS is
                // taken over targetTableName, or failing that the first calculated dimension's
                // table. That same table is used as the base for name resolution.
                var mainTable = new DaxTableElement(JsonTableType.TableName, targetTableName ?? calcDimensions.First().TableName);
                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? calcDimensions.First().TableName, calcDimensions.Select(x => x.TableName));

                return Helper.CreateSelectColumns(mainTable,
                    calcDimensions.Select(column =>
                    {
                        return (dimensionBuilder.GetName(column), dimensionBuilder.GetExpression(column));
                    }).ToList());

                #endregion
            }
            else
            {
                // Reached only when both lists are empty, meaning there are no group columns and
                // no otherColumn.
                throw Exceptions.DaxElementTypeNotSupported();
            }
        }

        /// <summary>
        /// Collects the table names case-insensitively. If the extension info has
        /// SecurityFilterTableNames as a non-empty List&lt;string&gt;, an empty base is filled in
        /// first. Each security table that Helper.ExistColumnFilter accepts against the base is
        /// then added. The as cast ignores any other collection type. Finally, the set is narrowed
        /// to names accepted against the base, unless path checking is switched off.
        /// </summary>
        private (string, HashSet<string>) GetBaseTableNameAndOtherTableNames(string baseTableName, IEnumerable<string> tableNames)
        {
            var otrNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (tableNames != null && tableNames.Any())
            {
                foreach (var dname in tableNames)
                {
                    otrNames.Add(dname);
                }
            }
            if (ExtensionInfo != null && ExtensionInfo.Any())
            {
                if (ExtensionInfo.TryGetValue("SecurityFilterTableNames", out var filterTableNames))
                {
                    var securityFilterTableNames = filterTableNames as List<string>;
                    if (securityFilterTableNames != null && securityFilterTableNames != null && securityFilterTableNames.Any())
                    {
                        Logger.LogDebug("basetablename:" + baseTableName);
                        if (string.IsNullOrEmpty(baseTableName))
                        {
                            Logger.LogDebug("string.IsNullOrEmpty(baseTableName)");
                            Logger.LogDebug("BaseExtraHandler.cs: baseTableName is empty. otherTableNames is " + String.Join(",", otrNames));
                            Logger.LogDebug("BaseExtraHandler.cs: baseTableName is empty. securityFilterTableNames is " + String.Join(",", securityFilterTableNames));
                            // Example: with an empty base, collected names {Orders} and security
                            // tables [Region], the base becomes Orders. If nothing had been
                            // collected, it would be Region.
                            baseTableName = otrNames.FirstOrDefault() ?? securityFilterTableNames.FirstOrDefault();
                        }

                        foreach (var securityTableName in securityFilterTableNames)
                        {
                            if (Helper.ExistColumnFilter(ModelContext, securityTableName, baseTableName))
                            {
                                Logger.LogDebug("BaseExtraHandler.cs: both of tables have consisitent path. basetablename is " + baseTableName + ". targetTableName is " + securityTableName);
                                otrNames.Add(securityTableName);
                            }
                        }
                    }
                }
            }
            // Without security tables, an empty base still takes the first collected name so the
            // check below has something to compare against. It stays null when nothing was
            // collected.
            if (string.IsNullOrEmpty(baseTableName))
            {
                baseTableName = otrNames.FirstOrDefault();
            }
            var noNeedCheckPath = Helper.GetNoNeedCheckPath(ExtensionInfo);
            // Every name is checked again here, including the base itself and the security tables
            // just added.
            var dnameList = noNeedCheckPath ? otrNames : otrNames.Where((string x) =>
            {
                return Helper.ExistColumnFilter(ModelContext, x, baseTableName);
            }).ToHashSet();
            return (baseTableName, dnameList);
        }

        /// <summary>
        /// Calculate table of DateOffset
        /// ADDCOLUMNS (
        ///     SELECTATTRIBUTES (
        ///         DateTime[Year]
        ///     ),
        ///     IF ( NOT ( ISEMPTY ( 'DateTime' ) ), MIN ( 'DateTime' [Year] ) ),
        ///     "Sales Amount (2021Offset) any as 202(DateOffset): [Sales Amount]",
        ///     CALCULATE ( [Sales Amount], OFFSET ( -1, DATEADD ( DateTime[Date], -1, YEAR ) ) )
        /// )
        /// </summary>
        /// <param name="ohterColumn">Column is dimension but not Attribute</param>
        /// <param name="divideByGroupColumns">tableName can be range table in order to add attributes from other table.</param>
        public virtual IDaxElement CreateDateOffsetCalculateTableInnerTable(out string baseTableName, out HashSet<string> otherTableNames, DateOffsetValue dateOffset, Column ohterColumn = null, string targetTableName = null, Column[] divideByGroupColumns = null)
        {
            // Follows the same shape as CreateNormalCalculateTableInnerTable, except that the
            // offset's Subdate column is taken out of the group lists. It is then added back as a
            // separately named entry whose expression carries the offset.
            var dimensionBuilder = new DimensionDaxBuilderSummarize(this.PivotModel, this.CustomAttributes, this.GlobalFilter, this.ExtensionInfo, this.LoggerFactory, this.ModelContext);

            // Entered only when Dimensions is non-null but empty and an offset is given, because a
            // null list makes the ?? true fail the test. The result then depends on otherColumn
            // alone, whose TableName is read unconditionally, so otherColumn must be non-null on
            // this path.
            if (!(this.PivotModel.Dimensions?.Any() ?? true) && dateOffset != null)
            {
                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? ohterColumn?.TableName, new string[] { ohterColumn.TableName });
                if (IsCalcColumn(ohterColumn))
                {
                    return CreateSelectColumns(targetTableName ?? ohterColumn?.TableName, ohterColumn, null);
                }
                else
                {
                    return CreateSelectAttributes(null, ohterColumn, targetTableName ?? ohterColumn?.TableName);
                }
            }

            // Subdate is filtered out of both lists by ColumnExactEqual so it is not selected
            // twice. GetAddColumnCalls adds it back with the offset expression.
            var calcAttributes = (divideByGroupColumns == null || !divideByGroupColumns.Any() ? this.PivotModel.Dimensions?.Select(x => x.Column) : divideByGroupColumns)?.Where(x => !IsCalcColumn(x) && !Helper.ColumnExactEqual(x, dateOffset?.Options.Subdate)).ToList() ?? new List<Column>();
            var calcDimensions = (divideByGroupColumns == null || !divideByGroupColumns.Any() ? this.PivotModel.Dimensions?.Select(x => x.Column) : divideByGroupColumns)?.Where(x => IsCalcColumn(x) && !Helper.ColumnExactEqual(x, dateOffset?.Options.Subdate)).ToList() ?? new List<Column>();
            if (ohterColumn != null)
            {
                if (IsCalcColumn(ohterColumn))
                {
                    if (!calcDimensions.Any(x => Helper.ColumnEqual(x, ohterColumn)))
                    {
                        calcDimensions.Add(ohterColumn);
                    }
                }
                else
                {
                    if (!calcAttributes.Any(x => Helper.ColumnEqual(x, ohterColumn)))
                    {
                        calcAttributes.Add(ohterColumn);
                    }
                }
            }

            // A calculated dimension that ColumnEqual-matches the Subdate also gets the offset
            // expression, and the others get the plain one. offset.Options is read
            // unconditionally, so offset must be non-null whenever this runs.
            Func<Column, DateOffsetValue, (IDaxElement Name, IDaxElement Expression)> getColumnDimension = (column, offset) =>
            {
                return Helper.ColumnEqual(column, offset.Options.Subdate) ? (dimensionBuilder.GetName(column), dimensionBuilder.GetExpression(column, offset)) : (dimensionBuilder.GetName(column), dimensionBuilder.GetExpression(column));
            };

            // Looks for the offset's Subdate among the same group columns the lists were built
            // from. Returns null when it is not among them, and then no offset column is added.
            Column GetDateOffsetTargetColumn()
            {
                var subColumn = divideByGroupColumns != null && divideByGroupColumns.Any() ? divideByGroupColumns.ToList() :
                    this.PivotModel.Dimensions?.Select(x => x.Column).ToList();
                return subColumn?.FirstOrDefault(x => Helper.ColumnExactEqual(x, dateOffset.Options.Subdate));
            }

            // Calculated dimensions come first and the offset column, when found, comes last.
            List<(IDaxElement Name, IDaxElement Expression)> GetAddColumnCalls()
            {
                var addColumnCalls = new List<(IDaxElement Name, IDaxElement Expression)>();
                addColumnCalls.AddRange(calcDimensions?.Select(column => getColumnDimension(column, dateOffset)));
                if (dateOffset != null)
                {
                    var targetColumn = GetDateOffsetTargetColumn();
                    if (targetColumn != null)
                    {
                        // Named as the rows' group column ('t'[c___Year] is t.c___Year), which filters it to the row's period.
                        var name = Helper.QuoteName(targetColumn.TableName + "." + targetColumn.ColumnId + Helper.GetSubType(targetColumn.SubColumnType), DaxWordTable.DoubleQuote);
                        addColumnCalls.Add((new DaxNameElement(JsonDaxNameType.Table_Column_Exact, new DAX.DaxExpressionItem(name, DAX.DaxExpressionType.STRING)), dimensionBuilder.GetExpression(targetColumn, dateOffset)));
                    }
                }
                return addColumnCalls;
            }

            // Gathers the tables of the calculated dimensions plus the offset target's table,
            // matching the entries GetAddColumnCalls produces.
            List<string> GetTableNames()
            {
                var strings = new List<string> { };
                strings.AddRange(calcDimensions?.Select(x => x.TableName));
                if (dateOffset != null)
                {
                    var targetColumn = GetDateOffsetTargetColumn();
                    if (targetColumn != null)
                    {
                        strings.Add(targetColumn.TableName);
                    }
                }
                return strings;
            }

            var table = CreateSelectAttributes(calcAttributes, null, targetTableName ?? ohterColumn?.TableName);
            // ADDCOLUMNS is used when there are attributes and something to add. A dateOffset
            // alone qualifies even if no target column is found, in which case the list of added
            // columns can be empty.
            if ((calcAttributes.Any() && (calcDimensions.Any() || dateOffset != null)))
            {
                #region--(calcAttributes.Any() && (calcDimensions.Any() || dateOffset != null))

                var result = Helper.CreateAddColumns(table, GetAddColumnCalls());
                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? ohterColumn?.TableName, GetTableNames().Union(calcAttributes.Select(x => x.TableName)));
                return result;

                #endregion
            }
            else if (calcAttributes.Any() && !(calcDimensions.Any()) && dateOffset == null)
            {
                #region--calcAttributes.Any() && !(calcDimensions.Any()) && dateOffset == null

                (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(targetTableName ?? ohterColumn?.TableName, calcAttributes.Select(x => x.TableName));

                // Attributes only, with no offset, so the SELECTATTRIBUTES node is returned as it
                // is.
                return table;

                #endregion
            }
            else if (!calcAttributes.Any())
            {
                // No attributes: with no calculated dimensions and no target table, the offset's
                // target column supplies the table name.
                if (calcDimensions.Any() || dateOffset != null)
                {
                    #region--!calcAttributes.Any()

                    // Example: with no target, no calculated dimensions and offset target
                    // Date[Year], the main table is Date. If all three sources are null, the table
                    // name is null.
                    var mainTableName = targetTableName ?? calcDimensions.FirstOrDefault()?.TableName ?? GetDateOffsetTargetColumn()?.TableName;
                    var mainTable = new DaxTableElement(JsonTableType.TableName,
                        mainTableName);

                    (baseTableName, otherTableNames) = GetBaseTableNameAndOtherTableNames(mainTableName, GetTableNames());

                    return Helper.CreateSelectColumns(mainTable, GetAddColumnCalls());

                    #endregion
                }
            }

            // Reached only when there are no attributes, no calculated dimensions and no offset.
            throw Exceptions.DaxElementTypeNotSupported();
        }

        /// <summary>
        /// Returns the COT_Table value converted with ToString, or an empty string when the key is
        /// absent.
        /// </summary>
        public virtual string GetDefaultTableName()
        {
            return ExtensionInfo.TryGetValue("COT_Table", out var value) ? value.ToString() : string.Empty;
        }

        /// <summary>
        /// A custom attribute is calculated unless USE_CALCULATED_COLUMN_AS_ORIGINAL is true. Any
        /// other column is calculated only when it has a subtype or a non-zero timezone offset and
        /// USE_EXTRACT_COLUMN_AS_ORIGINAL is not true. Example: a Date column with SubColumnType
        /// Year and no flags is calculated. The same column with the extract flag true is not, and
        /// neither is a plain column with no subtype and offset 0.
        /// </summary>
        public virtual bool IsCalcColumn(Column column)
        {
            var isCalcColumn = false;
            var useCalcColumn = ExtensionInfo.TryGetValue("USE_CALCULATED_COLUMN_AS_ORIGINAL", out var value) && (bool)value;
            var useExtraColumn = ExtensionInfo.TryGetValue("USE_EXTRACT_COLUMN_AS_ORIGINAL", out var useExtraValue) && (bool)useExtraValue;

            if (column.IsCustomAttribute)
            {
                isCalcColumn = !useCalcColumn;
            }
            else
            {
                isCalcColumn = (column.SubColumnType != SubColumnTypeEnum.None || column.TimezoneOffset != 0)
                                ? //specific subcolumn
                              !useExtraColumn
                                : false;
            }

            // Logs each decision at trace level, since the table builders call this for every
            // group column.
            Logger.LogTrace($"{column.TableName}___{column.ColumnId}___{ column.SubColumnType}, IsCustomAttribute: {column.IsCustomAttribute}, TimezoneOffset: {column.TimezoneOffset} IsCalcColumn:{isCalcColumn}");
            return isCalcColumn;
        }

        #endregion

    }
}
