/*
 * Plain settable models that describe a web data source: a base URI with shared authorizations,
 * headers, parameters and named endpoints, each endpoint naming an authorization and a data
 * locator. A second shape, WebConfigWithMultiBaseURI, lets endpoints name one of several base URI
 * items, carries parameters of the extended parameter type on endpoints and base URIs, and holds
 * parameter definitions. The types hold no logic apart from the constructor that widens a basic
 * parameter into the extended one.
 */
using System.Collections.Generic;

namespace GrapeCity.Data.DataSource.Common.Abstraction.WebConfig {
  public sealed class WebConfig {
    public string BaseURI { get; set; }
    public string DataType { get; set; }
    /// <summary>
    /// Collections start as empty lists, so they can be enumerated without null checks unless a
    /// caller assigns null.
    /// </summary>
    public IList<WebConfigAuthorization> Authorizations { get; set; } = new List<WebConfigAuthorization>();
    public IList<WebConfigHeader> Headers { get; set; } = new List<WebConfigHeader>();
    public IList<WebConfigParameter> Parameters { get; set; } = new List<WebConfigParameter>();
    public IList<WebConfigEndpoint> Endpoints { get; set; } = new List<WebConfigEndpoint>();
  }

  public sealed class WebConfigAuthorization
  {
    public string Name { get; set; }
    public string AuthMode { get; set; }
    public string TokenEndpoint { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Scope { get; set; }
    public string GrantType { get; set; }
  }

  public sealed class WebConfigHeader {
    public string Key { get; set; }
    public string Value { get; set; }
  }

  public class WebConfigParameter
  {
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public string DataType { get; set; }
  }

  public sealed class WebConfigEndpoint
  {
    public string Name { get; set; }
    public string RequestMethod { get; set; }
    public string URI { get; set; }
    public string Payload { get; set; }
    public string ContentType { get; set; }
    public string Authorization { get; set; }
    public WebConfigDataLocator DataLocator { get; set; }
    public IList<WebConfigHeader> Headers { get; set; } = new List<WebConfigHeader>();
  }

  /// <summary>
  /// A type string paired with a value string; how the pair is interpreted is left to the code that
  /// reads the endpoint.
  /// </summary>
  public sealed class WebConfigDataLocator
  {
    public string Type { get; set; }
    public string Value { get; set; }
  }

  /// <summary>
  /// Adds IsMultivalued and Delimiter to the basic parameter fields.
  /// </summary>
  public class WebConfigParameter_51 : WebConfigParameter {
    public bool IsMultivalued { get; set; }
    public string Delimiter { get; set; }

    public WebConfigParameter_51() { }
    /// <summary>
    /// Copies the three shared fields and sets the extra ones to single-valued with no delimiter. A
    /// null argument throws, because it is dereferenced directly.
    /// </summary>
    public WebConfigParameter_51(WebConfigParameter parameter) {
      Name = parameter.Name;
      DataType = parameter.DataType;
      DefaultValue = parameter.DefaultValue;
      IsMultivalued = false;
      Delimiter = null;
    }
  }

  public sealed class WebConfigWithMultiBaseURI
  {
    public string DataType { get; set; }
    public IList<WebConfigAuthorization> Authorizations { get; set; } = new List<WebConfigAuthorization>();
    public IList<BaseURIItem> BaseURIs { get; set; } = new List<BaseURIItem>();
    public IList<WebConfigEndpointWithBaseURI> Endpoints { get; set; } = new List<WebConfigEndpointWithBaseURI>();
    public IList<JsonDataSourceParameterDefinition> ParameterDefinition { get; set; } = new List<JsonDataSourceParameterDefinition>();
  }

  public sealed class WebConfigEndpointWithBaseURI
  {
    public string Name { get; set; }
    public string RequestMethod { get; set; }
    public string BaseURIName { get; set; }
    public string URI { get; set; }
    public string Payload { get; set; }
    public string ContentType { get; set; }
    public string Authorization { get; set; }
    public IList<WebConfigParameter_51> Parameters { get; set; } = new List<WebConfigParameter_51>();
    public IList<WebConfigHeader> Headers { get; set; } = new List<WebConfigHeader>();

    public WebConfigDataLocator DataLocator { get; set; }
  }

  public sealed class BaseURIItem
  {
    public string Name { get; set; }
    public string URI { get; set; }
    public IList<WebConfigParameter_51> Parameters { get; set; } = new List<WebConfigParameter_51>();
    public IList<WebConfigHeader> Headers { get; set; } = new List<WebConfigHeader>();
  }

  /// <summary>
  /// A flat parameter record with the fields of WebConfigParameter_51 plus TableName, not derived
  /// from either parameter class.
  /// </summary>
  public class JsonDataSourceParameterDefinition {
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public string DataType { get; set; }
    public bool IsMultivalued { get; set; }
    public string Delimiter { get; set; }
    public string TableName { get; set; }
  }
}
