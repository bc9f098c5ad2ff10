/*
 * Produces the table argument of a DAX query: either a bare table reference or a FILTER call over
 * that table, with a condition built from the local filter tree. The global filter is passed only
 * to the handler factory and is not part of the condition built here.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class FilterTableBuilder : ITableDaxBuilder
    {
        public Dimension[] Dimensions { get; set; }

        public List<CustomAttributeExt> CustomAttributes { get; set; }

        public FilterTree GlobalFilter { get; set; }

        public FilterTree LocalFilter { get; set; }

        public IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }

        private readonly string _tableName;
        /// <summary>
        /// When false, Build may return null instead of a table element.
        /// </summary>
        private readonly bool _mustReturnOneTable;
        private readonly IModelContext _modelContext;
        private readonly IExtraInfoHandler _extraInfoHandler;
        private readonly ILoggerFactory _loggerFactory;

        public FilterTableBuilder(Dimension[] dimensions, FilterTree globalFilter, FilterTree localFilter, List<CustomAttributeExt> customAttributes, IReadOnlyDictionary<string, object> extensionInfo,
            IModelContext modelContext, ILoggerFactory loggerFactory, bool mustReturnOneTable = true, string tableName = null)
        {
            Dimensions = dimensions;
            GlobalFilter = globalFilter;
            LocalFilter = localFilter;
            CustomAttributes = customAttributes;
            ExtensionInfo = extensionInfo;
            _tableName = tableName;
            _mustReturnOneTable = mustReturnOneTable;
            _modelContext = modelContext;
            _loggerFactory = loggerFactory;
            _extraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, GlobalFilter, null);
        }

        public List<IDaxElement> Build()
        {
            // Null Dimensions make this check false, so the method goes on to the table name
            // lookup below.
            if (string.IsNullOrEmpty(_tableName) && (!Dimensions?.Any() ?? false) && !_mustReturnOneTable)
            {
                // Reached only when no table name was given, Dimensions is non-null but empty, and
                // a table is not required.
                return null;
            }

            // An explicit table name wins, then the first dimension's table, then the handler
            // default. Null or empty Dimensions fall through to the handler default.
            var tableName = string.IsNullOrEmpty(_tableName) ? Dimensions?.FirstOrDefault()?.Column.TableName : _tableName;
            tableName = string.IsNullOrEmpty(tableName) ? _extraInfoHandler.GetDefaultTableName() : tableName;
            // Without a local filter there is nothing to wrap: the bare table is returned when a
            // table is required, otherwise null.
            if (LocalFilter == null)
            {
                if (!_mustReturnOneTable)
                {
                    return null;
                }
                return new List<IDaxElement>
                {
                    new DaxTableElement(JsonTableType.TableName, tableName)
                };
            }

            var filterFunctionElement = new DaxTableElement(JsonTableType.Expression, "FILTER");
            var tableNameElement = new DaxTableElement(JsonTableType.TableName, tableName);
            var conditionElement = new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, GetCondition());
            // Children are added table first and condition second, matching the argument order of
            // FILTER; for a table named Sales the result is FILTER(Sales, condition).
            filterFunctionElement.AddRelationAndElements(tableNameElement);
            filterFunctionElement.AddRelationAndElements(conditionElement);
            return new List<IDaxElement>() { filterFunctionElement };
        }

        /// <summary>
        /// Wraps the same condition as the FILTER path but without a table, and may wrap null.
        /// </summary>
        public IDaxElement GetConditionElement()
        {
            return new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, GetCondition());
        }

        /// <summary>
        /// Uses only LocalFilter; returns null when LocalFilter is null or when the tree builds no
        /// expression.
        /// </summary>
        public DaxExpressionItem GetCondition()
        {
            var wheres = new List<DaxExpressionItem>();
            if (LocalFilter != null)
            {
                var tree = new FilterItem(LocalFilter, CustomAttributes, _modelContext, ExtensionInfo, _loggerFactory);
                wheres.Add(tree.BuildTree());
            }
            return wheres.FirstOrDefault();
        }
    }
}
