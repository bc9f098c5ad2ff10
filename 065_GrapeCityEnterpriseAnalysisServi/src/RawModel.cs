/*
 * Defines the query document an analyzer runs and how it is read from JSON. AggregationModel,
 * PivotModel and RawModel each deserialize with their own converter set, which resolves
 * interface-typed members such as orderings, filter conditions and calculated values. FilterTree
 * keeps its items as raw JSON and turns them into filter objects only when Items or GetItems is
 * read. Custom attributes and user parameters travel alongside the tables and pivots.
 */
using GrapeCity.Enterprise.AnalysisService.Facade.CachedDataset.DashboardQueryModels.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    //{tables: [...], filters?: {...}, customAttributes?: [...]}
    public class AggregationModel
    {
        /// <summary>
        /// Shared by both factory methods. The converters keep no fields, so one instance of each
        /// can serve every call.
        /// </summary>
        private static readonly JsonConverter[] _jsonConverters = new JsonConverter[] {
                             new OrderByConverter(),
                             new FilterByConverter(),
                             new CalcValueConverter(),
                             new CalcFilterConverter()
                        };
        public RawModel[] Tables { get; set; }
        public PivotModel[] Pivots { get; set; }
        public FilterTree Filters { get; set; }
        public CustomAttribute[] CustomAttributes { get; set; }
        public UserParameter[] UserParameters { get; set; }

        /// <summary>
        /// A null argument is treated as empty text, for which DeserializeObject returns null
        /// instead of throwing.
        /// </summary>
        public static AggregationModel FromJson(string json) => JsonConvert.DeserializeObject<AggregationModel>(json ?? "", _jsonConverters);
        public static System.Collections.Generic.List<AggregationModel> FromJsons(string json) => JsonConvert.DeserializeObject<System.Collections.Generic.List<AggregationModel>>(json ?? "", _jsonConverters);
    }

    public class UserParameter
    {
        public string EntityId { get; set; }
        public string ParameterName { get; set; }
        public string LiteralValue { get; set; }
        public string ValueType { get; set; }
    }

    public class CustomAttribute
    {
        /// <summary>
        /// When the JSON gives no type, the zero value measure applies; the Default alias names the
        /// same value.
        /// </summary>
        public CustomAttributeTypeEnum Type { get; set; }
        public string TableName { get; set; }
        public string ColumnId { get; set; }
        public string Definition { get; set; }
        public ExtraInformation ExtraInformation { set; get; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum CustomAttributeTypeEnum
    {
        [EnumMember(Value = "measure")]
        measure,
        [EnumMember(Value = "calculatedColumn")]
        calculatedColumn,
        /// <summary>
        /// A variable: references to it are replaced by its Definition when DAX is parsed.
        /// </summary>
        [EnumMember(Value = "var")]
        VAR,
        UserDefinedMeasure,

        Measure = measure,
        CalculatedColumn = calculatedColumn,
        // The kind an attribute has when the JSON names none.
        Default = measure,
        Column = calculatedColumn
    }


    public class FilterTree : IFilter
    {
        /// <summary>
        /// Newtonsoft fills this private property because of the attribute. The array is kept
        /// unparsed because each element may be either a nested group or a leaf filter.
        /// </summary>
        [JsonProperty("items")]
        private Newtonsoft.Json.Linq.JArray _items { set; get; }

        /// <summary>
        /// Turns the raw items into filter objects, or returns null when no items were read. Every
        /// element must be a JSON object. An element with a top-level type property becomes a
        /// nested group; any other element becomes a leaf Filter. Each call builds new objects.
        /// </summary>
        public IFilter[] GetItems()
        {
            if (_items == null)
                return null;

            var items = new IFilter[_items.Count];

            for (int i = 0; i < _items.Count; i++)
            {
                Newtonsoft.Json.Linq.JObject obj = (Newtonsoft.Json.Linq.JObject)(_items[i]);
                if (obj.Property("type") != null)
                {
                    var typeString = obj.Property("type").Value.ToString();
                    // Only "and", in any letter case, gives And; every other string, such as
                    // "xor", gives Or.
                    LogicalTypeEnum type = typeString.Equals("and", System.StringComparison.OrdinalIgnoreCase) ?
                        LogicalTypeEnum.And : LogicalTypeEnum.Or;
                    // The nested tree gets only its logic type and raw items, and parses them when
                    // its own items are read. A group with no items gets null.
                    FilterTree filter = new FilterTree()
                    {
                        Type = type,
                        _items = (Newtonsoft.Json.Linq.JArray)obj["items"]
                    };
                    items[i] = filter;
                }
                else
                {
                    // A leaf needs FilterByConverter to pick the concrete FilterBy class from its
                    // numeric type.
                    Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                    jsonSerializer.Converters.Add(new FilterByConverter());
                    Filter filter = obj.ToObject<Filter>(jsonSerializer);
                    items[i] = filter;
                }
            }

            return items;
        }

        private IFilter[] _iFilterItems;
        public IFilter[] Items
        {
            set
            {
                _iFilterItems = value;
            }

            get
            {
                // A value assigned through the setter wins. Otherwise each read parses the raw
                // JSON again, so changes to returned filters are lost unless they are assigned
                // back.
                return _iFilterItems != null ? _iFilterItems : GetItems();
            }
        }

        public ItemTypeEnum ItemType { set; get; }
        public LogicalTypeEnum Type { set; get; }
        public ExtraInformation ExtraInformation { set; get; }

        /// <summary>
        /// No converters are passed, since the items stay raw until they are read.
        /// </summary>
        public static FilterTree FromJson(string json) => JsonConvert.DeserializeObject<FilterTree>(json);
    }
    public class PivotModel
    {
        /// <summary>
        /// All four converters are needed, because dimensions, values, calculated values and
        /// calculated filters all hold interface members.
        /// </summary>
        private static JsonConverter[] _jsonConverters = new JsonConverter[] {
                             new OrderByConverter(),
                             new FilterByConverter(),
                             new CalcValueConverter(),
                             new CalcFilterConverter()
                        };
        public string Id { get; set; }
        public Dimension[] Dimensions { get; set; }
        public Value[] Values { get; set; }
        public ICalcValue[] CalcValues { get; set; }
        public FilterTree Filters { get; set; }
        public ICalcFilter[] CalcFilters { get; set; }
        public PivotOptions Options { get; set; }

        public static PivotModel FromJson(string json) => JsonConvert.DeserializeObject<PivotModel>(json ?? "", _jsonConverters);
    }
    public class RawModel
    {
        /// <summary>
        /// Only orderings need a converter here: dimensions carry IOrderBy, while filters stay raw
        /// inside FilterTree.
        /// </summary>
        private static JsonConverter[] _jsonConverters = new JsonConverter[] {
                             new OrderByConverter()
                        };
        public string Id { get; set; }
        public Dimension[] Dimensions { get; set; }
        public Options Options { get; set; }

        //filter做成跟其他地方一样的树结构
        public FilterTree Filters { get; set; }

        public bool? CountOnly { get; set; }

        public static RawModel FromJson(string json) => JsonConvert.DeserializeObject<RawModel>(json ?? "", _jsonConverters);
    }
}
