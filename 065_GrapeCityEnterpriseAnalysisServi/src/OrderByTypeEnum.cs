using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// The sorting rule of a dimension; serialized as "auto", "manual" or "value" (the "type" that
    /// OrderByConverter reads). The other names are the spellings callers use for the same rules.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderByTypeEnum
    {
        auto,
        manual,
        value,
        topN,

        Auto = auto,
        Manual = manual,
        Value = value,
        TopN = topN,
        AUTO = auto,
        MANUAL = manual,
        DATA = value,
        ORDER_BY_VALUE = value
    }
}
