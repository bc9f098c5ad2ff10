/*
 * Holds one enum setting that System.Text.Json serializes by member name.
 */
using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.Reporting.Plugin;

public class ReportingSettings
{
  /// <summary>
  /// Without this converter the position would be written and read as an integer.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public ParametersPanelPosition ViewerParametersPanelPosition { get; set; }
}
