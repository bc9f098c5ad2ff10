/*
 * Builds an AttributeQueryTable from a RawModel's dimensions and filters, with optional ordering
 * and paging, and can wrap that query in a table that counts its rows. BuildRawTable creates the
 * CommonHelper that the order, paging and count steps all use, so it must run before them;
 * BuildRawTableCount calls it itself.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Linq;
using JsonModels = GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders
{
    internal class RawTableBuilder : BuilderBase
    {
        /// <summary>
        /// Replaced on each BuildRawTable call and read by the other methods afterwards.
        /// </summary>
        private CommonHelper _commonHelper;

        public RawTableBuilder(ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(loggerFactory, modelContext, "RLP")
        {
        }

        /// <summary>
        /// Builds the raw query without order, limit or offset, then puts it inside a table holding
        /// a single COUNT(1) column under a random column name.
        /// </summary>
        public QueryTableResult BuildRawTableCount(RawModel rawModel, FilterTree globalFilter, ExtensionInfo extensionInfo)
        {
            var result = this.BuildRawTable(rawModel, globalFilter, extensionInfo, false);

            var queryContext = _commonHelper.BuildQueryContext(result.Table, result.Table.QueryColumns.Count(), true);
            var countCTE = new CalculatedTable(_commonHelper.GetCTEName(queryContext));
            var countCTEQueryColumn = new CalculatedColumn(_commonHelper.CreateCountExp(_commonHelper.CreateConstantExp(1)), queryContext, _commonHelper.GetRandomColumnName());
            countCTE.AddColumn(countCTEQueryColumn);
            countCTE.LocalFilterParameters = LocalParameterList;
            // The "-Count" suffix keeps this result's id apart from the plain raw table's id for
            // the same model.
            return new QueryTableResult() { ModelId = $"{rawModel.Id}-Count", Table = countCTE, Handler = (reader) => reader };
        }

        public QueryTableResult BuildRawTable(RawModel rawModel, FilterTree globalFilter, ExtensionInfo extensionInfo, bool needLimitAndOffsetAndOrder = true)
        {
            Helper.CommonParameters commonParameters = new Helper.CommonParameters()
            {
                Builder = this,
                ExtensionInfo = extensionInfo,
                Logger = Logger,
                ModelContext = ModelContext
            };
            _commonHelper = new Helper.CommonHelper(commonParameters);
            // The query table takes its name from the first table among the dimensions.
            var attributeQueryTable = new AttributeQueryTable(_commonHelper.GetFirstTableName(rawModel.Dimensions));
            _commonHelper.BuildTableSelectClause(rawModel.Dimensions, attributeQueryTable);
            _commonHelper.BuildTableWhereClause(rawModel.Filters, globalFilter, attributeQueryTable, null);
            // Count queries pass false here, since ordering and paging do not change a row count.
            if (needLimitAndOffsetAndOrder)
            {
                BuildRawTableOrderClause(rawModel.Dimensions, attributeQueryTable);
                BuildRawTableLimitAndOffsetClause(rawModel.Options.Capacity, rawModel.Options.Index, attributeQueryTable);
            }

            attributeQueryTable.LocalFilterParameters = this.LocalParameterList;
            return new QueryTableResult() { ModelId = rawModel.Id, Table = attributeQueryTable, Handler = (reader) => reader };
        }

        private void BuildRawTableOrderClause(Dimension[] dimensions, AttributeQueryTable attributeQueryTable)
        {
            // Only dimensions that have an OrderBy take part; each one is read as OrderByAuto, and
            // the sort is ascending only when its order is Asc.
            attributeQueryTable.OrderByContext.Merge(dimensions
                .Where(x => x.OrderBy != null)
                .Select(x => 
                {
                    var result = new Common.ExpressionItem(_commonHelper.GetTableNameAndColumnName(x.Column), Common.ExpressionType.COLUMN)
                    {
                        IsASC = (x.OrderBy as OrderByAuto).Order == OrderEnum.Asc
                    };
                    return result;
                }));
        }

        private void BuildRawTableLimitAndOffsetClause(int capacity, uint index, AttributeQueryTable attributeQueryTable)
        {
            // Paging needs an order, so when no dimension supplies one, the query orders by its
            // first column.
            if (attributeQueryTable.OrderByContext.IsEmpty())
            {
                attributeQueryTable.OrderByContext.Add(_commonHelper.CreateColumnExp(attributeQueryTable.QueryColumns.FirstOrDefault(), true));
            }
            attributeQueryTable.Limit = capacity;
            // The offset skips whole pages, where index counts pages from zero: with a capacity of
            // 50 and an index of 3, the offset is 150, so rows 151 to 200 are returned.
            attributeQueryTable.Offset = capacity * index;
        }
    }
}
