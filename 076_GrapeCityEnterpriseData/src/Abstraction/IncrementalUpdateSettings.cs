/*
 * Holds serializable incremental-update settings: a list of filters and a list of sort entries,
 * each type able to copy itself through ICloneable. IncrementalUpdateSettings.Clone builds new
 * lists from per-element clones, so the copy shares no list or element instance with the source.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    [Serializable]
    public class IncrementalUpdateSettings : ICloneable
    {
        /// <summary>
        /// Both lists start empty, but their setters accept null, which Clone has to tolerate.
        /// </summary>
        public List<IncrementalUpdateFilter> Filters { get; set; } = new List<IncrementalUpdateFilter>();
        public List<OrderInfo> OrderList { get; set; } = new List<OrderInfo>();
        /// <summary>
        /// The null-conditional operators leave a null list null in the copy, and an empty list
        /// becomes a new empty list.
        /// </summary>
        public virtual object Clone()
        {
            return new IncrementalUpdateSettings()
            {
                Filters = this.Filters?.Select(x => x.Clone()).Cast<IncrementalUpdateFilter>().ToList(),
                OrderList = this.OrderList?.Select(o=>o.Clone()).Cast<OrderInfo>().ToList()
            };
        }
    }

    /// <summary>
    /// 增量过滤器
    /// </summary>
    [Serializable]
    public class IncrementalUpdateFilter : ICloneable
    {
        /// <summary>
        /// 过滤器类型
        /// </summary>
        public FilterType FilterType { get; set; }
        /// <summary>
        /// 过滤条件
        /// </summary>
        public string Operator { get; set; }
        /// <summary>
        /// 表名
        /// </summary>
        public string Table { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string Field { get; set; }
        /// <summary>
        /// 过滤器名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Assigns all five properties from this instance; the strings are shared, which is
        /// harmless because strings are immutable.
        /// </summary>
        public virtual object Clone()
        {
            return new IncrementalUpdateFilter()
            {
                FilterType = this.FilterType,
                Operator = this.Operator,
                Table = this.Table,
                Field = this.Field,
                Name = this.Name
            };
        }
    }

    /// <summary>
    /// 排序信息
    /// </summary>
    [Serializable]
    public class OrderInfo : ICloneable
    {
        /// <summary>
        /// 排序字段名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 排序方式
        /// </summary>
        public string Order { get; set; }

        /// <summary>
        /// Copies both properties, so changing the clone's Name or Order leaves the source
        /// unchanged.
        /// </summary>
        public virtual object Clone()
        {
            return new OrderInfo()
            {
                Name = this.Name,
                Order = this.Order,
            };
        }
    }
}
