/*
 * Three orderings that OrderByConverter creates from the JSON type: automatic with a direction, a
 * manual list of values, or by a pivot value with a direction.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    // IOrderBy itself is declared in IOrderBy.cs (the newer form with ExtraInformation).

    public class OrderByAuto : IOrderBy
    {
        public OrderByTypeEnum Type { get; set; }
        public OrderEnum Order { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class OrderByManual : IOrderBy
    {
        public OrderByTypeEnum Type { get; set; }
        public object[] Manual { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class OrderByValue : IOrderBy
    {
        public OrderByTypeEnum Type { get; set; }
        public OrderEnum Order { get; set; }
        /// <summary>
        /// The value used for ordering; its aggregate defaults to Sum.
        /// </summary>
        public Value Value { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }
}
