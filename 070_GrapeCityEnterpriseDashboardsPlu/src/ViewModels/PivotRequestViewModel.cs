/*
 * Defines request shapes for pivot and raw-table queries and turns them into core-model settings.
 * PivotRequestViewModel.ToPivotTask is the entry point: it converts each global filter, pivot,
 * filter to update and table in list order. Pivots and tables in turn call
 * FilterViewModel.ToFilterSetting for their own filters, so every path shares one filter
 * conversion. Constructors start lists empty, so an unset list converts to an empty one.
 * DatasetSchemaModel only carries a list of ids and has no conversion.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using Range = GrapeCity.Enterprise.Dashboards.Core.Models.Range;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    /// <summary>
    /// 度量视图模型
    /// </summary>
    public class MeasureViewModel
    {
        /// <summary>
        /// 列
        /// </summary>
        public ColumnIdentifier Column { get; set; }

        /// <summary>
        /// 聚合类型
        /// </summary>
        public AggregationTypes AggregationType { get; set; }
    }

    /// <summary>
    /// 筛选设置视图模型
    /// </summary>
    public class FilterViewModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public List<ColumnIdentifier> Columns { get; set; }

        /// <summary>
        /// 筛选器类型
        /// </summary>
        public SlicerTypes Type { get; set; }

        /// <summary>
        /// 反向选择
        /// </summary>
        public bool Exclude { get; set; }

        /// <summary>
        /// 范围条件
        /// </summary>
        public List<Range> Ranges { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FilterViewModel()
        {
            // Because these lists start empty, ToFilterSetting yields empty arrays when a caller
            // never sets them; a list later assigned null would make ToArray throw.
            Columns = new List<ColumnIdentifier>();
            Ranges = new List<Range>();
        }

        /// <summary>
        /// 转换为筛选设置
        /// </summary>
        /// <returns>筛选设置</returns>
        public FilterSetting ToFilterSetting()
        {
            // The lists are copied into new arrays, so adding or removing items on this view model
            // afterwards does not change the returned setting's Columns or Ranges; Id, Type and
            // Exclude are passed through unchanged.
            return new FilterSetting
            {
                Id = Id,
                Columns = Columns.ToArray(),
                Type = Type,
                Exclude = Exclude,
                Ranges = Ranges.ToArray()
            };
        }
    }

    /// <summary>
    /// 透视设置视图模型
    /// </summary>
    public class PivotViewModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 度量列表
        /// </summary>
        public List<MeasureViewModel> Values { get; set; }

        /// <summary>
        /// 维度列表
        /// </summary>
        public List<ColumnIdentifier> Dimensions { get; set; }

        /// <summary>
        /// 筛选设置列表
        /// </summary>
        public List<FilterViewModel> FilterSettings { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        public PivotViewModel()
        {
            // With these empty lists, a pivot that has no measures, dimensions or filters converts
            // to a setting with three empty lists.
            Values = new List<MeasureViewModel>();
            Dimensions = new List<ColumnIdentifier>();
            FilterSettings = new List<FilterViewModel>();
        }

        /// <summary>
        /// 转换为透视设置
        /// </summary>
        /// <returns>透视设置</returns>
        public PivotSetting ToPivotSetting()
        {
            // Each measure becomes an Aggregator around a PivotValue of its column and aggregation
            // type, keeping order; for example, measures on columns A then B give two aggregators
            // with A's first. Dimensions are copied to a new list, and filters go through
            // ToFilterSetting.
            return new PivotSetting(Id, Dimensions.ToList(),
                Values.Select(v => new Aggregator(new PivotValue(v.Column, v.AggregationType))).ToList(),
                FilterSettings.Select(f => f.ToFilterSetting()).ToList());
        }
    }

    /// <summary>
    /// 明细表数据视图模型
    /// </summary>
    public class RawTableDataViewModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public List<ColumnIdentifier> Columns { get; set; }

        /// <summary>
        /// 筛选设置
        /// </summary>
        public List<FilterViewModel> FilterSettings { get; set; }

        /// <summary>
        /// 排序设置
        /// </summary>
        public SortOptions SortBy { get; set; }

        /// <summary>
        /// 分页页码
        /// </summary>
        public int PageNumber { get; set; }
        
        /// <summary>
        /// 分页容量
        /// </summary>
        public int PageCapacity { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RawTableDataViewModel()
        {
            // Only the lists are initialised; SortBy stays null and PageNumber and PageCapacity
            // stay 0 unless set, and they are handed on as they are.
            Columns = new List<ColumnIdentifier>();
            FilterSettings = new List<FilterViewModel>();
        }
        /// <summary>
        /// 转换为明细表数据设置
        /// </summary>
        /// <returns>明细表数据设置</returns>
        public RawTableDataSetting ToRawTableDataSetting()
        {
            // Columns are copied into a new list and each filter is converted with
            // ToFilterSetting; sorting and paging values are not checked or adjusted here.
            return new RawTableDataSetting
            {
                Id = Id,
                Columns = Columns.ToList(),
                Filters = FilterSettings.Select(f => f.ToFilterSetting()).ToList(),
                SortBy = SortBy,
                PageNumber = PageNumber,
                PageCapacity = PageCapacity
            };
        }
    }

    /// <summary>
    /// 透视请求视图模型
    /// </summary>
    public class PivotRequestViewModel
    {
        /// <summary>
        /// 全局筛选列表
        /// </summary>
        public List<FilterViewModel> GlobalFilters { get; set; }

        /// <summary>
        /// 透视列表
        /// </summary>
        public List<PivotViewModel> PivotsForAggregation { get; set; }

        /// <summary>
        /// 筛选设置列表
        /// </summary>
        public List<FilterViewModel> FiltersToUpdate { get; set; }

        /// <summary>
        /// 表格数据列表
        /// </summary>
        public List<RawTableDataViewModel> Tables { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        public PivotRequestViewModel()
        {
            // All four lists start empty, so a request that sets only some of them still converts,
            // yielding empty lists for the rest.
            GlobalFilters = new List<FilterViewModel>();
            PivotsForAggregation = new List<PivotViewModel>();
            FiltersToUpdate = new List<FilterViewModel>();
            Tables = new List<RawTableDataViewModel>();
        }

        /// <summary>
        /// 转换为透视任务
        /// </summary>
        /// <returns>透视任务</returns>
        public PivotBatchTask ToPivotTask()
        {
            // Builds the batch task by converting every element of each list in order, one core
            // setting per view model; nothing is merged, deduplicated or dropped.
            return new PivotBatchTask
            {
                GlobalFilters = GlobalFilters.Select(f => f.ToFilterSetting()).ToList(),
                PivotsForAggregation = PivotsForAggregation.Select(p => p.ToPivotSetting()).ToList(),
                FiltersToUpdate = FiltersToUpdate.Select(f => f.ToFilterSetting()).ToList(),
                Tables = Tables.Select(t => t.ToRawTableDataSetting()).ToList()
            };
        }
    }

    /// <summary>
    /// 数据集模式视图模型
    /// </summary>
    public class DatasetSchemaModel
    {
        /// <summary>
        /// 数据集编号
        /// </summary>
        public List<string> Ids { get; set; }
    }
}
