/*
 * Carries an HTTP request method and payload as plain strings.
 */
namespace GrapeCity.Data.DataSource.Common.Abstraction.HttpRequest {
    public class HttpRequestSettings {
    public string RequestMethod { get; set; }
    public string Payload { get; set; }

  }
}
