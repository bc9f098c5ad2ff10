/*
 * Provides the shared state and the calculated-filter handling that the pivot converters work
 * through. The constructor stores the model, global filter and extension info and builds a
 * CommonHelper around the model context, builder and logger. A derived class's Build then fills
 * TableList, FilterTableList and OutputColumns. BuildCalcFilter runs a CalcFiltersConverter and
 * copies its start table and filter expression here, and GetQueryColumnsAfterCalcFilter joins
 * attribute columns to that table. SetFilterTable reads FilterConverter, so BuildCalcFilter must
 * have run first.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    /// <summary>
    /// 转换器通用逻辑， 在通过 builder 调用的时候
    /// </summary>
    internal abstract class ConverterBase
    {
        /// <summary>
        /// This field is private, so derived classes keep their own copy. Within this class it is
        /// used only to create the CalcFiltersConverter.
        /// </summary>
        BuilderBase _builder;

        public abstract void Build();

        public CommonHelper Helper { get; set; }

        public PivotModel PivotModel { get; set; }

        // 全局筛选
        public FilterTree GlobalFilter { get; set; }

        /// <summary>
        /// 存储生成的 querytable 的对象
        /// </summary>
        public List<QueryTable> TableList { get; set; }
            = new List<QueryTable>();

        /// <summary>
        /// 起始表。
        /// 计算筛选：计算筛选生成的筛选表将作为计算值/计算字段以及和计算值+计算筛选的首表
        /// </summary>
        public QueryTable OriginalTable { get; set; }

        /// <summary>
        /// 筛选条件
        /// </summary>
        public ExpressionItem FilterExp { get; set; }

        /// <summary>
        /// 筛选列表。
        /// 如果计算值挂了筛选，则通过 value 上的 CalcValueState 属性来控制筛选表跟随计算值的合并类型 
        /// </summary>
        public List<(CalcValueStateEnum, FilterTable)> FilterTableList { get; set; }
            = new List<(CalcValueStateEnum, FilterTable)>();

        /// <summary>
        /// 最终输出的列
        /// </summary>
        public List<(PivotElementTypeEnum, QueryColumn)> OutputColumns { get; set; }
            = new List<(PivotElementTypeEnum, QueryColumn)>();

        /// <summary>
        /// Set only by BuildCalcFilter and null until then; SetFilterTable dereferences it.
        /// </summary>
        public CalcFiltersConverter FilterConverter { get; set; }

        protected IModelContext ModelContext { get; private set; }

        public ExtensionInfo ExtensionInfo { get; set; }

        protected ILoggerFactory LoggerFactory { get; }

        protected ILogger Logger { get; }

        public ConverterBase(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            // Falls back to NullLogger when no factory is given, so Logger is never null while
            // LoggerFactory may be.
            Logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;

            PivotModel = pivotModel;
            GlobalFilter = globalFilter;
            ExtensionInfo = extensionInfo;

            // The helper is built from the ExtensionInfo property and the Logger assigned above,
            // so those assignments must stay before this line.
            Helper = new CommonHelper(new CommonParameters { ModelContext = modelContext, Builder = builder, ExtensionInfo = ExtensionInfo, Logger = Logger });
            _builder = builder;
            this.ModelContext = modelContext;
        }

        /// <summary>
        /// 公用的计算筛选构造函数，主要的功能包含计算筛选的逻辑, 以及 CalcFilter 生成的内容
        /// ( GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValueExtBase 类对这一块处理过一部分， 其中 CalcFilters 的处理是自己额外实现的。 )
        /// </summary>
        public virtual void BuildCalcFilter()
        {
            //构建计算筛选
            FilterConverter = new CalcFiltersConverter(ModelContext, PivotModel, GlobalFilter, _builder, ExtensionInfo, LoggerFactory);
            // When the model has no calculated filters, Build leaves OriginalTable and FilterExp
            // null, which skips the merge below.
            FilterConverter.Build();
            // 设置首表
            OriginalTable = FilterConverter.OriginalTable;
            FilterExp = FilterConverter.FilterExp;
            //如果有计算筛选，将对应的筛选拼接到全局筛选，并且将表拼接到查询上下文中。
            if (OriginalTable != null && FilterExp != null)
            {
                // The calculated filter condition is merged into the start table's own filter
                // context rather than into GlobalFilter.
                OriginalTable.FilterContext.Merge(FilterExp);
            }

            
        }

        /// <summary>
        /// 获取经过计算筛选后的查询列。Dimension 和 Value 会与计算筛选生成的首表关联，其他类型不支持。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attributeQueryTable"></param>
        /// <returns></returns>
        public virtual IEnumerable<QueryColumn> GetQueryColumnsAfterCalcFilter(PivotElementTypeEnum type, QueryTable attributeQueryTable)
        {
            // Only Dimension and Value are joined to the filter start table. Every other listed
            // type breaks out of the switch and, like any unlisted value, reaches the throw below.
            switch (type)
            {
                case PivotElementTypeEnum.Dimension:
                    {
                        return GetCalcFilterColumn();
                    }
                case PivotElementTypeEnum.Value:
                    {
                        return GetCalcFilterColumn();
                    }
                case PivotElementTypeEnum.ValueForCalcValue:
                    break;
                case PivotElementTypeEnum.CalcValue:
                    break;
                case PivotElementTypeEnum.ValueForCalcFilter:
                    break;
                case PivotElementTypeEnum.CalcValueForCalcFilter:
                    break;
                case PivotElementTypeEnum.CalcFilter:
                    break;
                case PivotElementTypeEnum.Order:
                    break;
                case PivotElementTypeEnum.First:
                    break;
            }
            throw Exceptions.CalcValueTypeNotSupported();

            IEnumerable<QueryColumn> GetCalcFilterColumn()
            {
                // Without a calculated filter the attribute table's columns are used as they are.
                // Otherwise the attribute table is joined with the start table, and only join
                // columns whose Name matches a column of the attribute table are kept, so columns
                // present only in the filter table are dropped.
                if (OriginalTable == null)
                    return attributeQueryTable.QueryColumns;

                var query = new JoinTable(attributeQueryTable, OriginalTable);
                return query.QueryColumns.Where(x => attributeQueryTable.QueryColumns.Any(y => y.Name.Equals(x.Name)));
            }
        }

        /// <summary>
        /// Passes only the filter tables to the query context; the paired calculation states are
        /// discarded here.
        /// </summary>
        public void SetFilterTable(QueryContext queryContext) => queryContext.AddFilterTables(this.FilterConverter.FilterTableList.Select(x => x.Item2));
    }

}
