/*
 * Holds the models an aggregation request and its results are built from: column identifiers,
 * filter settings and ranges, aggregators, pivot settings, aggregation results, and raw-table
 * paging settings and data. ColumnIdentifier has value equality, so it can serve as a dictionary
 * key. Aggregator derives its measure list from a PivotValue, expanding an average into a count
 * and a sum.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Dashboards.Core.Models
{
    /// <summary>
    /// Two identifiers are equal when both the column id and the sub-column type match.
    /// </summary>
    public class ColumnIdentifier
    {
        public string ColumnId {get;set;}
        public SubColumnTypes SubColumnType {get;set;}
        public override bool Equals(object obj) {
            var c = obj as ColumnIdentifier;
            return c != null && ColumnId == c.ColumnId && SubColumnType == c.SubColumnType;
        }
        public override int GetHashCode()
        {
            if(string.IsNullOrEmpty(ColumnId)) return 0;
            // Multiplies by the enum value plus one, so the same column with different sub-column
            // types usually hashes differently. If the enum value is 2, the result is the column
            // hash times 3. A null or empty ColumnId hashes to 0.
            return ColumnId.GetHashCode() * (((int)SubColumnType)+1);
        }

        public override string ToString()
        {
            // For example, column "Sales" with SubColumnTypes.None gives "Sales:None".
            return string.Format("{0}:{1}", ColumnId, SubColumnType);
        }
    }

    public class Range
    {
        /// <summary>
        /// Bounds are dynamic, and MinIncluded and MaxIncluded decide whether each bound itself
        /// counts as inside the range.
        /// </summary>
        public dynamic Min { get; set; }
        public dynamic Max { get; set; }
        public bool MinIncluded { get; set; }
        public bool MaxIncluded { get; set; }
        public FilterItem[] Items { get; set; }
        public string Pattern { get; set; }
        public bool CaseSensitive { get; set; }
    }
    public class FilterSetting
    {
        public string Id { get; set; }
        public ColumnIdentifier[] Columns { get; set; }
        public SlicerTypes Type { get; set; }
        public bool Exclude { get; set; }
        public Range[] Ranges { get; set; }
    }
    public class FilterItem
    {
        public dynamic Value { get; set; }
        /// <summary>
        /// Children nest items under a value, forming a tree.
        /// </summary>
        public FilterItem[] Children { get; set; }
    }

    public class ColumnRange
    {
        public dynamic Max { get; set; }
        public dynamic Min { get; set; }
    }

    /// <summary>
    /// Turns one PivotValue into the list of partial aggregates that must be computed.
    /// </summary>
    public class Aggregator
    {
        private List<AggregationTypes> _metas;
        private ColumnIdentifier _column;
        private AggregationTypes _type = AggregationTypes.CNT;

        public Aggregator(PivotValue value) {
            _type = value.GetAggregatorType();
            // An average is kept as a count and a sum, so Metas holds two entries for AVG and one
            // for every other type.
            if (_type == AggregationTypes.AVG) {
                this._metas = new List<AggregationTypes> { AggregationTypes.CNT, AggregationTypes.SUM };
            } else {
                this._metas = new List<AggregationTypes> { _type };
            }
            _column = value.GetColumn();
        }
        public AggregationTypes AggregatorType {
            get { return _type;}
        }
        public List<AggregationTypes> Metas {
            get {return this._metas;}
        }
        public ColumnIdentifier Column {
            get {return _column;}
        }
        /// <summary>
        /// Returns the same values as the AggregatorType, Metas and Column properties.
        /// </summary>
        public AggregationTypes GetAggregatorType()
        {
            return _type;
        }

        public List<AggregationTypes> GetMetas()
        {
            return _metas;
        }

        public ColumnIdentifier GetColumn()
        {
            return _column;
        }
    }

    public class PivotValue {
        private ColumnIdentifier _valueColumn;
        private AggregationTypes _method;

        public PivotValue(ColumnIdentifier columnName, AggregationTypes method) {
            _valueColumn = columnName;
            _method = method;
        }

        public AggregationTypes GetAggregatorType()
        {
            return _method;
        }

        public ColumnIdentifier GetColumn()
        {
            return _valueColumn;
        }
    }

    /// <summary>
    /// Setters are private, so after construction only the object's own members can change these
    /// lists. The parameterless constructor leaves them all null.
    /// </summary>
    public class PivotSetting
    {
        public string Id { get; private set; }
        public List<ColumnIdentifier> Dimensions { get; private set; }
        public List<Aggregator> Measures { get; private set; }
        public List<FilterSetting> Filters { get; private set; }

        public PivotSetting() {
        }
        public PivotSetting (string id, List<ColumnIdentifier> dimensions, List<Aggregator> values, List<FilterSetting> filters) {
            Id = id;
            Dimensions = dimensions;
            Measures = values;
            Filters = filters;
        }
    }

    public class AggregationResult {
        public class AggregatedSlot {
            public ColumnIdentifier Column {get;set;}
            public AggregationTypes AggregationType {get;set;}
            public dynamic Values {get;set;}
        }
        /// <summary>
        /// Named results are reached through the indexer.
        /// </summary>
        private Dictionary<string, dynamic> aggregated = new Dictionary<string, dynamic>();
        public List<ColumnIdentifier> dimensions = new List<ColumnIdentifier>();
        public List<ColumnIdentifier> measures = new List<ColumnIdentifier>();
        public List<Aggregator> values = new List<Aggregator>();

        public Dictionary<int, int[]> vectors = new Dictionary<int, int[]>();
        public List<AggregatedSlot> valueSlots = new List<AggregatedSlot>();

        public dynamic this[string name] {
            // Returns null for a missing name instead of throwing. The setter adds a name or
            // overwrites it.
            get { return aggregated.ContainsKey(name) ? aggregated[name] : null; }
            set { aggregated[name] = value; }
        }
    }

    public class SortOptions
    {
        public ColumnIdentifier Column {get;set;}
        public SortOrders SortOrder {get;set;}
    }

    public class RawTableDataSetting {
        public string Id {get;set;}
        public List<ColumnIdentifier> Columns {get;set;}
        public List<FilterSetting> Filters {get;set;}
        public SortOptions SortBy {get;set;}
        public int PageNumber {get;set;}
        public int PageCapacity {get;set;}
    }

    public class RawTableData {
        public List<ColumnIdentifier> Columns {get;set;}
        public List<object[]> Data {get;set;}
        public int TotalRowCount {get;set;}

        /// <summary>
        /// Both lists start empty so rows and columns can be added without null checks.
        /// </summary>
        public RawTableData() {
            this.Columns = new List<ColumnIdentifier>();
            this.Data = new List<object[]>();
        }
    }
}
