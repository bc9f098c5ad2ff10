/*
 * Rewrites connection strings of JSON web data sources into a form that stores one
 * WebConfigWithMultiBaseURI JSON object, including a list of parameter definitions that records
 * which endpoint uses which parameter. The public method parses the string with
 * DbConnectionStringBuilder and picks a path by key. An existing WebConfigWithMultiBaseURI only
 * has its definitions rebuilt, a WebConfig value goes through the 5.0 converter, and anything else
 * goes through the 4.1 converter, which reads flat keys such as URI. A SourceType set to anything
 * other than web returns the input unchanged. Parameter use is found by searching serialized text
 * for "@" plus the parameter name, and GetMixHeaders merges endpoint and base URI headers for that
 * search.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Helper
{
    /// <summary>
    /// Holds no fields: every method works only on its arguments and local builders, so calls can
    /// come in any order.
    /// </summary>
    internal static class JsonWebDataSourceMigrationHelper
    {

        /// <summary>
        /// Converts flat 4.1 keys into one base URI named baseURI1 and one endpoint named
        /// DefaultTable. A non-web SourceType returns the input with hasMigrated false. A non-empty
        /// WebConfig returns the input unchanged but with hasMigrated true. Without a non-empty URI
        /// the input also comes back unchanged with false. On success the result is a fresh string
        /// holding only SIP, SourceType, the serialized config and SchemaDefinition, so the other
        /// input keys survive only as far as they were copied into the JSON.
        /// </summary>
        private static string MigrateJsonWebDSCFrom41ToMultiURIs(string connectionString, out bool hasMigrated)
        {
            hasMigrated = false;
            var builder0 = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };

            // A missing SourceType counts as web; only an explicit other value stops the
            // migration.
            if (builder0.TryGetValue("SourceType", out var sourceType) && !sourceType.ToString().Equals("web", StringComparison.InvariantCultureIgnoreCase))
            {
                return connectionString;
            }

            if (builder0.TryGetValue("WebConfig", out var webConfig) && !string.IsNullOrEmpty(webConfig?.ToString()))
            {
                hasMigrated = true;
                return connectionString;
            }

            if (builder0.TryGetValue("URI", out var uri) && !string.IsNullOrEmpty(uri?.ToString()))
            {
                var builder1 = new DbConnectionStringBuilder();
                builder1.Add("SIP", "0");
                builder1.Add("SourceType", "Web");
                var bUri = uri.ToString().TrimEnd('/');
                var index = bUri.LastIndexOf('/');
                var newBaseURL = bUri.Substring(0, index);
                var endpointUri = bUri.Substring(index);
                var baseURIWebConfig = new WebConfigWithMultiBaseURI { DataType = "JSON" };
                baseURIWebConfig.BaseURIs.Add(new BaseURIItem { Name = "baseURI1", URI = newBaseURL });

                // RequestMethod falls back to GET when its key is absent, and a Payload that is
                // blank after trimming becomes null.
                baseURIWebConfig.Endpoints.Add(new WebConfigEndpointWithBaseURI
                {
                    Name = "DefaultTable",
                    BaseURIName = "baseURI1",
                    URI = endpointUri,
                    RequestMethod = builder0.TryGetValue("RequestMethod", out var method) ? method.ToString() : "GET",
                    Payload = builder0.TryGetValue("Payload", out var payload) ? (!string.IsNullOrEmpty(payload.ToString().Trim()) ? payload.ToString().Trim() : null) : null,
                    ContentType = "application/json"
                });

                // An empty AuthMode, or none in any case, adds no authorization. Otherwise each
                // absent credential key stays null, and the endpoint refers to the entry by the
                // name Authorization1.
                if (builder0.TryGetValue("AuthMode", out var authMode) && !string.IsNullOrEmpty(authMode?.ToString()) && !string.Equals(authMode?.ToString(), "none", StringComparison.InvariantCultureIgnoreCase))
                {
                    baseURIWebConfig.Authorizations.Add(
                        new WebConfigAuthorization()
                        {
                            Name = "Authorization1",
                            AuthMode = authMode.ToString(),
                            TokenEndpoint = builder0.TryGetValue("TokenEndpoint", out var te) ? te.ToString() : null,
                            ClientId = builder0.TryGetValue("ClientId", out var clientId) ? clientId.ToString() : null,
                            ClientSecret = builder0.TryGetValue("ClientSecret", out var clientSecret) ? clientSecret.ToString() : null,
                            UserName = builder0.TryGetValue("UserName", out var name) ? name.ToString() : null,
                            Password = builder0.TryGetValue("Password", out var password) ? password.ToString() : null,
                            Scope = builder0.TryGetValue("Scope", out var scope) ? scope.ToString() : null,
                            GrantType = builder0.TryGetValue("GrantType", out var grantType) ? grantType.ToString() : null
                        });

                    // Index 0 is the DefaultTable endpoint just added, the only endpoint this path
                    // creates.
                    baseURIWebConfig.Endpoints[0].Authorization = "Authorization1";
                }

                if (builder0.TryGetValue("HttpHeaders", out var httpHeaders) && !string.IsNullOrEmpty(httpHeaders?.ToString()))
                {
                    // HttpHeaders holds a JSON array of WebConfigHeader objects and is attached to
                    // the endpoint, not to the base URI.
                    var headers = JsonConvert.DeserializeObject<IList<WebConfigHeader>>(httpHeaders.ToString());
                    baseURIWebConfig.Endpoints[0].Headers = headers;
                }

                if (builder0.TryGetValue("DataSourceParameters", out var dsps) && !string.IsNullOrEmpty(dsps?.ToString()))
                {
                    var dspsJson = JsonConvert.DeserializeObject<IList<WebConfigParameter_51>>(dsps.ToString());
                    // All declared parameters go onto the base URI, whether or not anything
                    // references them.
                    baseURIWebConfig.BaseURIs[0].Parameters = dspsJson;
                    dspsJson.ToList().ForEach(p =>
                    {
                        // A definition is made only when "@Name" occurs anywhere in the whole
                        // original connection string. This is a plain substring test, so "@id"
                        // also matches inside "@idx".
                        if (connectionString.Contains("@" + p.Name))
                        {
                            baseURIWebConfig.ParameterDefinition.Add(
                                new JsonDataSourceParameterDefinition()
                                {

                                    Name = p.Name,
                                    DataType = p.DataType,
                                    DefaultValue = p.DefaultValue,
                                    Delimiter = p.Delimiter,
                                    IsMultivalued = p.IsMultivalued,
                                    TableName = baseURIWebConfig.Endpoints[0].Name
                                }
                                );
                        }
                    });
                }

                if (builder0.TryGetValue("JsonPath", out var jsonPath) && !string.IsNullOrEmpty(jsonPath?.ToString()))
                {
                    baseURIWebConfig.Endpoints[0].DataLocator = new WebConfigDataLocator()
                    {
                        Type = "JsonPath",
                        Value = jsonPath.ToString()
                    };
                }

                // PreQuery is assigned after JsonPath, so when both keys are set the endpoint
                // keeps only the PreQuery locator.
                if (builder0.TryGetValue("PreQuery", out var preQuery) && !string.IsNullOrEmpty(preQuery?.ToString()))
                {
                    baseURIWebConfig.Endpoints[0].DataLocator = new WebConfigDataLocator()
                    {
                        Type = "PreQuery",
                        Value = preQuery.ToString()
                    };
                }


                // The config is stored under WebConfigWithMultiBaseURI, the key the public method
                // checks first, so a converted string takes the 6.0 path on a later run.
                builder1.Add("WebConfigWithMultiBaseURI", JsonConvert.SerializeObject(baseURIWebConfig));

                if (builder0.TryGetValue("SchemaDefinition", out var schemaDefinition) && !string.IsNullOrEmpty(schemaDefinition?.ToString()))
                {
                    builder1.Add("SchemaDefinition", schemaDefinition.ToString());
                }

                hasMigrated = true;

                return builder1.ConnectionString;
            }

            return connectionString;
        }

        /// <summary>
        /// Converts a 5.0 WebConfig JSON object, which has a single BaseURI, into a config whose
        /// only base URI is baseURI1, with every endpoint pointing to it. The early returns mirror
        /// the 4.1 converter. A non-web SourceType gives the input with false, an existing
        /// WebConfigWithMultiBaseURI gives it with true, and a missing or empty WebConfig gives it
        /// with false. Like the 4.1 path, it builds a fresh string that keeps only SIP, SourceType,
        /// the config and SchemaDefinition.
        /// </summary>
        private static string MigrateJsonWebDSCFrom50ToMultiURIS(string connectionString, out bool hasMigrated)
        {
            hasMigrated = false;
            var builder0 = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            if (builder0.TryGetValue("SourceType", out var sourceType) && !string.Equals(sourceType?.ToString(), "web", StringComparison.InvariantCultureIgnoreCase))
            {
                return connectionString;
            }

            if (builder0.TryGetValue("WebConfigWithMultiBaseURI", out var webConfigMultiBaseURI) && !string.IsNullOrEmpty(webConfigMultiBaseURI?.ToString()))
            {
                hasMigrated = true;
                return connectionString;
            }

            if (builder0.TryGetValue("WebConfig", out var webConfig) && !string.IsNullOrEmpty(webConfig?.ToString()))
            {
                var builder1 = new DbConnectionStringBuilder();
                builder1.Add("SIP", "0");
                builder1.Add("SourceType", "Web");

                var webConfigObj = JsonConvert.DeserializeObject<WebConfig>(webConfig?.ToString());
                var newBaseURIWebConfig = new WebConfigWithMultiBaseURI { DataType = "JSON" };
                // The trailing slash is trimmed from the base URI. The 5.0 top-level headers move
                // onto the base URI item, where GetMixHeaders later lets endpoint headers with the
                // same key take precedence.
                newBaseURIWebConfig.BaseURIs.Add(new BaseURIItem()
                {
                    Name = "baseURI1",
                    URI = webConfigObj.BaseURI.TrimEnd('/'),
                    Headers = webConfigObj.Headers
                }
                );
                // Each 5.0 parameter is wrapped through the WebConfigParameter_51 constructor. The
                // authorizations list is assigned directly rather than rebuilt.
                webConfigObj.Parameters.ToList().ForEach(p => newBaseURIWebConfig.BaseURIs[0].Parameters.Add(new WebConfigParameter_51(p)));
                newBaseURIWebConfig.Authorizations = webConfigObj.Authorizations;

                // The list is collected before the loop below adds endpoints, and those endpoints
                // get empty Parameters lists, so the endpoint pass adds nothing from this method's
                // own endpoints.
                var allParameters = new List<WebConfigParameter_51>();
                newBaseURIWebConfig.BaseURIs.ToList().ForEach(b => b.Parameters.ToList().ForEach(p => allParameters.Add(p)));
                newBaseURIWebConfig.Endpoints.ToList().ForEach(e => e.Parameters.ToList().ForEach(p => allParameters.Add(p)));

                webConfigObj.Endpoints.ToList().ForEach(endpoint =>
                {

                    // The original endpoint is serialized whole, so a reference in its URI,
                    // payload, headers or any other field is found by the text search below.
                    var endpointText = JsonConvert.SerializeObject(endpoint);
                    var mixHeadersText = JsonConvert.SerializeObject(GetMixHeaders(endpoint.Headers.ToList(), webConfigObj.Headers.ToList()));

                    newBaseURIWebConfig.Endpoints.Add(new WebConfigEndpointWithBaseURI
                    {
                        Name = endpoint.Name,
                        BaseURIName = "baseURI1",

                        URI = endpoint.URI,
                        RequestMethod = endpoint.RequestMethod,
                        Parameters = new List<WebConfigParameter_51>(),
                        Headers = endpoint.Headers,
                        Payload = !string.IsNullOrEmpty(endpoint.Payload) ? endpoint.Payload : null,
                        ContentType = endpoint.ContentType,
                        Authorization = endpoint.Authorization,
                        DataLocator = endpoint.DataLocator
                    });

                    // For each endpoint, a parameter gets a definition when the base URI or this
                    // endpoint's merged headers mention it, or failing that when the endpoint's
                    // own JSON does. Both branches build the same entry, so a parameter used by
                    // three endpoints yields three definitions, each with that endpoint's name as
                    // TableName.
                    allParameters.ForEach(p => {
                        if (webConfigObj.BaseURI.Contains("@" + p.Name) || mixHeadersText.Contains("@" + p.Name))
                        {
                            newBaseURIWebConfig.ParameterDefinition.Add(
                                new JsonDataSourceParameterDefinition()
                                {
                                    Name = p.Name,
                                    DataType = p.DataType,
                                    DefaultValue = p.DefaultValue,
                                    Delimiter = p.Delimiter,
                                    IsMultivalued = p.IsMultivalued,
                                    TableName = endpoint.Name
                                }
                                );

                        }
                        else if (endpointText.Contains("@" + p.Name))
                        {
                            newBaseURIWebConfig.ParameterDefinition.Add(
                                new JsonDataSourceParameterDefinition()
                                {
                                    Name = p.Name,
                                    DataType = p.DataType,
                                    DefaultValue = p.DefaultValue,
                                    Delimiter = p.Delimiter,
                                    IsMultivalued = p.IsMultivalued,
                                    TableName = endpoint.Name
                                }
                                );
                        }
                    });
                });

                builder1.Add("WebConfigWithMultiBaseURI", JsonConvert.SerializeObject(newBaseURIWebConfig));

                if (builder0.TryGetValue("SchemaDefinition", out var schemaDefinition) && !string.IsNullOrEmpty(schemaDefinition?.ToString()))
                {
                    builder1.Add("SchemaDefinition", schemaDefinition.ToString());
                }

                hasMigrated = true;
                return builder1.ConnectionString;
            }

            return connectionString;
        }

        /// <summary>
        /// Merges header lists for the parameter search. All endpoint headers come first, then each
        /// base URI header whose Key, compared case-sensitively, is not yet in the list. For
        /// endpoint [Accept] and base [Accept, Token], the result is the endpoint's Accept followed
        /// by the base Token; a repeated key within the base list is skipped after its first copy.
        /// A null base list adds nothing, and the 6.0 caller passes an empty list in place of null
        /// endpoint headers.
        /// </summary>
        private static List<WebConfigHeader> GetMixHeaders(List<WebConfigHeader> endpointHeaders, List<WebConfigHeader> baseURIHeaders)
        {
            var mixHeaders = new List<WebConfigHeader>();
            endpointHeaders.ForEach(eh => mixHeaders.Add(eh));
            if (baseURIHeaders != null)
            {
                baseURIHeaders.ForEach(bh => { if (mixHeaders.FirstOrDefault(mh => mh.Key == bh.Key) == null) { mixHeaders.Add(bh); } });
            }
            return mixHeaders;
        }


        // method for SC V6.0
        public static string MigrateJsonWebDSCToMultiBaseURIsWithParameterDefinition(string connectionString, out bool hasMigrated, ILogger logger = null)
        {
            // Entry point: logs a start message when a logger is supplied, then picks the
            // conversion by key. Unlike the 5.0 and 4.1 paths, the 6.0 branch edits the parsed
            // builder in place, so every other key of the input survives into the result.
            if (logger != null)
            {
                logger.LogInformation("start to migrate json web datasrouce to multi base addresses.");
            }

            hasMigrated = false;
            var builder0 = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            //check SourceType
            if (builder0.TryGetValue("SourceType", out var sourceType) && !sourceType.ToString().Equals("web", StringComparison.InvariantCultureIgnoreCase))
            {
                return connectionString;
            }

            //for V6.0 dsc
            if (builder0.TryGetValue("WebConfigWithMultiBaseURI", out var wcBase) & !string.IsNullOrEmpty(wcBase as string))
            {
                var baseURIWebConfig = JsonConvert.DeserializeObject<WebConfigWithMultiBaseURI>(wcBase as string);
                //migrate parameter definition
                baseURIWebConfig.ParameterDefinition.Clear();

                // Every declared parameter is flattened together with where it came from: base URI
                // parameters carry BaseURIName, endpoint parameters carry EndpointName, and the
                // other field stays null. Names are not deduplicated, so a name declared in two
                // places appears twice.
                var allParameters = new List<ParameterWithPosition>();
                baseURIWebConfig.BaseURIs.ToList().ForEach(b => b.Parameters.ToList().ForEach(p =>
                {
                    var parameter = new ParameterWithPosition();
                    parameter.Name = p.Name;
                    parameter.DefaultValue = p.DefaultValue;
                    parameter.DataType = p.DataType;
                    parameter.IsMultivalued = p.IsMultivalued;
                    parameter.Delimiter = p.Delimiter;
                    parameter.BaseURIName = b.Name;
                    parameter.EndpointName = null;
                    allParameters.Add(parameter);
                }));

                baseURIWebConfig.Endpoints.ToList().ForEach(e => e.Parameters.ToList().ForEach(p =>
                {
                    var parameter = new ParameterWithPosition();
                    parameter.Name = p.Name;
                    parameter.DefaultValue = p.DefaultValue;
                    parameter.DataType = p.DataType;
                    parameter.IsMultivalued = p.IsMultivalued;
                    parameter.Delimiter = p.Delimiter;
                    parameter.BaseURIName = null;
                    parameter.EndpointName = e.Name;
                    allParameters.Add(parameter);
                }));

                var endpoints = baseURIWebConfig.Endpoints.ToList();
                endpoints.ForEach(e =>
                {
                    // The base URI lookup by name is case-sensitive. When nothing matches, the URL
                    // and header texts stay empty, so only the endpoint-text branch can add
                    // definitions, and then only for parameters the endpoint declares itself.
                    var usedBaseURI = baseURIWebConfig.BaseURIs.FirstOrDefault(b => b.Name == e.BaseURIName);
                    // Null endpoint headers are replaced by an empty list before merging.
                    var mixHeaders = GetMixHeaders(e.Headers?.ToList() ?? new List<WebConfigHeader>(), usedBaseURI?.Headers?.ToList());
                    var baseUriMixHeadersText = usedBaseURI != null ? JsonConvert.SerializeObject(mixHeaders) : "";
                    var baseURL = usedBaseURI != null ? usedBaseURI.URI : "";
                    var endpointText = JsonConvert.SerializeObject(e);
                    // Each collected parameter is tested against this endpoint and adds at most
                    // one definition per pass, with the endpoint's name as TableName.
                    allParameters.ForEach(p =>
                    {
                        // First branch: the base URL mentions the parameter, or the merged headers
                        // do and the parameter was declared on this endpoint's base URI, compared
                        // ignoring case. The URL test alone does not check where the parameter was
                        // declared, so any collected entry with that name passes it.
                        if (baseURL.Contains("@" + p.Name) || (baseUriMixHeadersText.Contains("@" + p.Name) && usedBaseURI != null && string.Equals(p.BaseURIName, usedBaseURI.Name, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            baseURIWebConfig.ParameterDefinition.Add(
                                new JsonDataSourceParameterDefinition()
                                {
                                    Name = p.Name,
                                    DataType = p.DataType,
                                    DefaultValue = p.DefaultValue,
                                    Delimiter = p.Delimiter,
                                    IsMultivalued = p.IsMultivalued,
                                    TableName = e.Name
                                }
                                );
                        }
                        else if (endpointText.Contains("@" + p.Name) && ((usedBaseURI != null && string.Equals(p.BaseURIName, usedBaseURI.Name, StringComparison.InvariantCultureIgnoreCase) && e.Parameters.FirstOrDefault(ep => ep.Name == p.Name) == null) || string.Equals(p.EndpointName, e.Name, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Second branch: the endpoint's JSON mentions the parameter, and
                            // either the endpoint declares it, or its base URI declares it and the
                            // endpoint has no parameter of that exact name. For example, if
                            // baseURI1 and endpoint Orders both declare id and only Orders uses
                            // @id, the base entry is skipped and the endpoint entry is added.
                            baseURIWebConfig.ParameterDefinition.Add(
                                new JsonDataSourceParameterDefinition()
                                {
                                    Name = p.Name,
                                    DataType = p.DataType,
                                    DefaultValue = p.DefaultValue,
                                    Delimiter = p.Delimiter,
                                    IsMultivalued = p.IsMultivalued,
                                    TableName = e.Name
                                }
                                );
                        }
                    });

                });


                // Replacing the value inside the parsed builder keeps all other keys of the input
                // in the result.
                builder0.Remove("WebConfigWithMultiBaseURI");
                builder0.Add("WebConfigWithMultiBaseURI", JsonConvert.SerializeObject(baseURIWebConfig));
                // Only a non-empty SchemaDefinition is touched, and it is written back with the
                // same text.
                if (builder0.TryGetValue("SchemaDefinition", out var schemaDefinition) & !string.IsNullOrEmpty(schemaDefinition?.ToString()))
                {
                    builder0.Remove("SchemaDefinition");
                    builder0.Add("SchemaDefinition", schemaDefinition.ToString());
                }
                hasMigrated = true;
                return builder0.ConnectionString;
            }
            else if (builder0.TryGetValue("WebConfig", out var wc) && wc != null)
            {
                // for V5.0 dsc
                return MigrateJsonWebDSCFrom50ToMultiURIS(connectionString, out hasMigrated);
            }
            else
            {
                // Reached when WebConfig is absent or null, so the 4.1 converter's WebConfig check
                // does not fire here; it then needs a non-empty URI key to change anything.
                return MigrateJsonWebDSCFrom41ToMultiURIs(connectionString, out hasMigrated);
            }
        }

        /// <summary>
        /// A parameter copy that also records whether it was declared on a base URI or on an
        /// endpoint, so the 6.0 pass can apply shadowing and ownership tests.
        /// </summary>
        class ParameterWithPosition : WebConfigParameter_51
        {
            public ParameterWithPosition()
            {

            }

            /// <summary>
            /// Set for base URI parameters and null for endpoint ones; compared ignoring case
            /// against the name of the endpoint's base URI.
            /// </summary>
            public string BaseURIName { get; set; }
            /// <summary>
            /// Set for endpoint parameters and null for base URI ones; compared ignoring case
            /// against the endpoint being checked.
            /// </summary>
            public string EndpointName { get; set; }
        }
    }
}
