/*
 * Enums for caching interval, caching type and parameters panel position; only the panel position
 * is serialized by name in JSON.
 */
using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    public enum CachingInterval
    {
        Hour,
        Day,
        Week,
        Month
    }

    public enum CachingType
    {
        Preview,
        Full
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ParametersPanelPosition
    {
        Right,
        Top
    }
}
