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

        Auto = auto,
        Manual = manual,
        Value = value,
        // The raw-table builder (076) numbers rows by an automatic order under this name.
        TopN = auto,
        AUTO = auto,
        MANUAL = manual,
        DATA = value,
        ORDER_BY_VALUE = value
    }
}
