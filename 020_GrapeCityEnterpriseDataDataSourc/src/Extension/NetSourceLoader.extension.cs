/*
 * Loads source data over HTTP or HTTPS, using settings taken from a connection string. The string
 * carries keys such as URI, AuthMode, HttpHeaders, Payload, RequestMethod and
 * DataSourceParameters. Load and LoadWithParameters first substitute "@Name" placeholders in URI,
 * HttpHeaders and Payload. The values come from the JSON parameter definitions, overridden by any
 * caller values. LoadImpl then reads the auth mode and credentials into instance fields and
 * combines the headers. RequestNetwork sends the request with OAuth2 or basic authentication and
 * turns failures into GcException codes. The auth mode, settings and tokens are cached on the
 * instance, so the first connection string that yields them is reused by later calls; Clone
 * returns a fresh instance with none of them.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.HttpRequest;
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;
using GrapeCity.Enterprise.Data.DataSource.Common.Authentication;
using GrapeCity.Enterprise.Data.DataSource.Common.Network;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace GrapeCity.Enterprise.Data.DataSource.Extension
{
    public class NetSourceLoader : SourceLoaderBase<NetSourceLoader>
    {
        /// <summary>
        /// Unknown means not yet resolved. It stays Unknown when the connection string has no
        /// recognised AuthMode, so GetAuthMode runs again on every load.
        /// </summary>
        private AuthMode _authMode = AuthMode.Unknown;
        /// <summary>
        /// Set once by LoadImpl and reused until it is non-null. It stays null for Unknown mode, or
        /// for OAuth2 without a TokenEndpoint, and the request then goes out with null settings.
        /// </summary>
        private AuthenticationSettings _settings;
        /// <summary>
        /// Passed by ref to OAuthRequest, so tokens obtained on one request carry over to the next
        /// request on this instance. LoadImpl resets it whenever the settings are rebuilt.
        /// </summary>
        private OAuthTokens _oauthTokens;

        /// <summary>
        /// Builds credentials according to the _authMode field rather than the authMode argument,
        /// so LoadImpl must set the field first. OAuth2 needs a non-empty TokenEndpoint, or the
        /// result is null. GrantType becomes ClientCredentials only for the exact value
        /// "client_credentials"; any other value, or none, gives Password. Basic mode returns
        /// UserName and Password, each possibly null, whenever the connection string is non-empty.
        /// </summary>
        private AuthenticationSettings TryGetSettings(
          string connectionString,
          AuthMode authMode)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            if (_authMode == AuthMode.OAuth2)
            {
                string builderItem = TryGetBuilderItem(connectionStringBuilder, "TokenEndpoint");
                if (!string.IsNullOrEmpty(builderItem))
                    return new AuthenticationSettings()
                    {
                        TokenEndpoint = builderItem,
                        ClientId = TryGetBuilderItem(connectionStringBuilder, "ClientId"),
                        ClientSecret = TryGetBuilderItem(connectionStringBuilder, "ClientSecret"),
                        UserName = TryGetBuilderItem(connectionStringBuilder, "UserName"),
                        Password = TryGetBuilderItem(connectionStringBuilder, "Password"),
                        Scope = TryGetBuilderItem(connectionStringBuilder, "Scope"),
                        GrantType = !(TryGetBuilderItem(connectionStringBuilder, "GrantType") == "client_credentials") ? GrantType.Password : GrantType.ClientCredentials
                    };
                return null;
            }
            if (_authMode != AuthMode.Basic)
                return null;
            if (!string.IsNullOrEmpty(connectionStringBuilder.ConnectionString))
                return new AuthenticationSettings()
                {
                    UserName = TryGetBuilderItem(connectionStringBuilder, "UserName"),
                    Password = TryGetBuilderItem(connectionStringBuilder, "Password")
                };
            return null;
        }

        /// <summary>
        /// DbConnectionStringBuilder matches keys case-insensitively. The result is null when the
        /// key is missing or its value is not a string.
        /// </summary>
        private string TryGetBuilderItem(DbConnectionStringBuilder builder, string key)
        {
            builder.TryGetValue(key, out var obj);
            return obj as string;
        }

        /// <summary>
        /// The value comparison is case-sensitive. For example, "oauth2" gives Unknown, not OAuth2.
        /// </summary>
        private AuthMode GetAuthMode(string connectionString)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            string builderItem = TryGetBuilderItem(connectionStringBuilder, "AuthMode");
            if (builderItem == "OAuth2")
                return AuthMode.OAuth2;
            if (builderItem == "Basic")
                return AuthMode.Basic;
            return AuthMode.Unknown;
        }

        public override bool CouldLoad(string connectionString, string key)
        {
            string str = TryGetBuilderItem(new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            }, "URI");
            return str != null && (str.ToLower().IndexOf("http://") > -1 || str.ToLower().IndexOf("https://") > -1);
        }

        /// <summary>
        /// When DataSourceParameters is present, the call goes through parameter substitution with
        /// no user values, so each placeholder receives its definition's DefaultValue.
        /// </summary>
        public override Stream Load(string connectionString)
        {
            if (HasDataSourceParameters(connectionString))
                return LoadWithParameters(connectionString, null);
            return LoadImpl(connectionString, new TimeSpan?());
        }

        /// <summary>
        /// The key only has to be present. If its value is empty, ReplaceConnectionString returns
        /// the connection string unchanged.
        /// </summary>
        public override Stream LoadWithParameters(string connectionString, IReadOnlyDictionary<string, string> parameters, TimeSpan? timeout = null)
        {
            if (HasDataSourceParameters(connectionString))
            {
                string newConnectionString = ReplaceConnectionString(connectionString, parameters);
                return LoadImpl(newConnectionString, timeout);
            }
            return LoadImpl(connectionString, timeout);
        }

        /// <summary>
        /// No data source parameter substitution happens here. The connection string is used as-is,
        /// and targetUrl replaces its URI when targetUrl is non-empty.
        /// </summary>
        public Stream LoadTargetURLWithConnectionStringConfig(string connectionString, TimeSpan? timeout, string targetUrl, Dictionary<string, string> httpHeaders = null)
        {
            return LoadImpl(connectionString, timeout, targetUrl, httpHeaders);
        }

        /// <summary>
        /// A timeout becomes a token from a CancellationTokenSource that cancels after that span.
        /// With no timeout, no token is passed at all.
        /// </summary>
        private Stream RequestNetwork(string uri, TimeSpan? timeout, HttpRequestSettings httpRequestSettings, Dictionary<string, string> httpHeaders = null)
        {
            CancellationToken? nullable1;
            if (!timeout.HasValue)
            {
                CancellationToken? nullable2 = new CancellationToken?();
                nullable1 = nullable2;
            }
            else
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource(timeout.Value);
                nullable1 = tokenSource.Token;
            }
            CancellationToken? nullable3 = nullable1;
            Stream stream;
            // In OAuth2 mode a GcException with BasicAuthRequestFailed is retried while num is
            // below 3, which allows at most four attempts. Other GcExceptions pass through
            // unchanged, and any other exception is wrapped as LoadSourceFromNetError with the URI
            // attached.
            if (_authMode == AuthMode.OAuth2)
            {
                int num = 0;
                while (true)
                {
                    try
                    {
                        stream = OAuthRequest.RequstStream(uri, _settings, httpRequestSettings, ref _oauthTokens, nullable3, httpHeaders);
                        Logger?.Debug("Source data loaded from URI " + uri + ".");
                    }
                    catch (GcException ex) when (ex.ErrorCode == GcErrorCode.BasicAuthRequestFailed && num < 3)
                    {
                        ++num;
                        continue;
                    }
                    catch (GcException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new GcException(GcErrorCode.LoadSourceFromNetError, ex).AddInfo("URI", uri);
                    }
                    break;
                }
            }
            else
            {
                // This branch covers both Basic and Unknown modes. _settings may be null here.
                try
                {
                    stream = BasicAuthRequest.RequestStream(uri, _settings, httpRequestSettings, nullable3, httpHeaders);
                    Logger?.Debug("Source data loaded from URI " + uri + ".");
                }
                catch (Exception ex)
                {
                    Exception innerEx = ex;
                    Logger?.Information("NetSourceLoader load data from '" + uri + "' failed, error message: " + innerEx.Message);
                    // The status code is read by reflection from the response's StatusCode
                    // property, so any response type that has such a property works. Only the six
                    // listed codes throw from here; any other code, or no response, returns so
                    // that the generic handling below runs.
                    Action<WebException> action = webException =>
                    {
                        object obj = webException?.Response?.GetType()?.GetProperty("StatusCode")?.GetValue(webException?.Response);
                        if (obj == null)
                            return;
                        HttpStatusCode httpStatusCode = (HttpStatusCode)obj;
                        if (httpStatusCode == HttpStatusCode.Unauthorized)
                            throw new GcException(GcErrorCode.BasicAuthRequestUnauthorized, innerEx);
                        if (httpStatusCode == HttpStatusCode.NotFound)
                            throw new GcException(GcErrorCode.BasicAuthRequestNotFound, innerEx);
                        if (httpStatusCode == HttpStatusCode.BadRequest)
                            throw new GcException(GcErrorCode.LoadSourceFromNetBadRequest, innerEx);
                        if (httpStatusCode == HttpStatusCode.Forbidden)
                            throw new GcException(GcErrorCode.LoadSourceFromNetForbidden, innerEx);
                        if (httpStatusCode == HttpStatusCode.MethodNotAllowed)
                            throw new GcException(GcErrorCode.LoadSourceFromNetMethodNotAllowed, innerEx);
                        if (httpStatusCode == HttpStatusCode.InternalServerError)
                            throw new GcException(GcErrorCode.LoadSourceFromNetInternalServerError, innerEx);
                    };
                    // The WebException may be the caught exception itself or its direct inner
                    // exception. It is checked first so that a mapped status code takes precedence
                    // over the generic errors below.
                    if (innerEx is WebException || innerEx?.InnerException is WebException)
                        action(innerEx is WebException ? innerEx as WebException : innerEx.InnerException as WebException);
                    // With credentials configured, an unmapped failure is reported as an
                    // authentication failure; without them it is reported as a general network
                    // load error.
                    if (_settings != null)
                        throw new GcException(GcErrorCode.BasicAuthRequestFailed, innerEx).AddInfo("URI", uri);
                    throw new GcException(GcErrorCode.LoadSourceFromNetError, innerEx).AddInfo("URI", uri);
                }
            }
            return stream;
        }

        /// <summary>
        /// The order matters: the auth mode has to be resolved before TryGetSettings reads it.
        /// Settings are read only while they are still null, and resetting the tokens at the same
        /// time keeps tokens from one set of credentials from being used with another.
        /// </summary>
        private Stream LoadImpl(string connectionString, TimeSpan? timeout, string targetURL = null, Dictionary<string, string> httpHeaders = null)
        {
            if (_authMode == AuthMode.Unknown)
                _authMode = GetAuthMode(connectionString);
            if (_settings == null)
            {
                _settings = TryGetSettings(connectionString, _authMode);
                _oauthTokens = null;
            }
            string uri = string.IsNullOrEmpty(targetURL) ? GetURI(connectionString) : targetURL;
            Dictionary<string, string> combinedHttpHeaders = GetCombinedHttpHeaders(connectionString, httpHeaders);
            HttpRequestSettings httpRequestSettings = GetHttpRequestSettings(connectionString);
            return RequestNetwork(uri, timeout, httpRequestSettings, combinedHttpHeaders);
        }

        /// <summary>
        /// RequestMethod is assigned only when the key exists, which leaves the HttpRequestSettings
        /// default in place otherwise. Payload becomes null when the key is absent.
        /// </summary>
        private HttpRequestSettings GetHttpRequestSettings(string connectionString)
        {
            HttpRequestSettings httpRequestSettings = new HttpRequestSettings();
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            if (connectionStringBuilder.TryGetValue("RequestMethod", out object obj))
                httpRequestSettings.RequestMethod = obj as string;
            httpRequestSettings.Payload = TryGetBuilderItem(connectionStringBuilder, "Payload");
            return httpRequestSettings;
        }

        /// <summary>
        /// HttpHeaders is a JSON array of Key/Value pairs. Caller headers override pairs with the
        /// same key; for example, connection string Accept=a combined with caller Accept=b gives
        /// Accept=b. A key repeated inside the JSON array makes ToDictionary throw. Without
        /// connection string headers, the caller's dictionary, which may be null, is returned as it
        /// is.
        /// </summary>
        private Dictionary<string, string> GetCombinedHttpHeaders(string connectionString, Dictionary<string, string> httpHeaders)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            string builderItem = TryGetBuilderItem(connectionStringBuilder, "HttpHeaders");
            if (!string.IsNullOrEmpty(builderItem))
            {
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<ParameterTuple[]>(builderItem).ToDictionary(s => s.Key, s => s.Value);
                if (httpHeaders != null)
                {
                    foreach (KeyValuePair<string, string> httpHeader in httpHeaders)
                        dictionary[httpHeader.Key] = httpHeader.Value;
                }
                return dictionary;
            }
            return httpHeaders;
        }

        /// <summary>
        /// Parses the parameter definitions, overlays the caller's values, then rewrites URI,
        /// HttpHeaders and Payload, and rebuilds the connection string. Payload is handled after
        /// HttpHeaders because it needs the substituted headers to find the Content-Type.
        /// </summary>
        private string ReplaceConnectionString(string connectionString, IReadOnlyDictionary<string, string> dataSourceUserParameters)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            string builderItem = TryGetBuilderItem(connectionStringBuilder, "DataSourceParameters");
            if (!string.IsNullOrEmpty(builderItem))
            {
                DataSourceParameterDefinition[] source = null;
                try
                {
                    source = JsonConvert.DeserializeObject<DataSourceParameterDefinition[]>(builderItem);
                }
                catch
                {
                    // Any JSON failure is reported with the raw definition text attached.
                    throw new GcException(GcErrorCode.BadJsonWithDataSourceParameter, (List<GcError>)null).AddInfo("dataSourceParameterText", builderItem);
                }
                Dictionary<string, DataSourceParameterDefinition> dataSourceDefaultParameters = new Dictionary<string, DataSourceParameterDefinition>();
                foreach (DataSourceParameterDefinition sourceParameterDefinition in source)
                {
                    try
                    {
                        // Dictionary.Add throws on a repeated name, and also on a null name, so
                        // both are reported as a duplicate-name error.
                        dataSourceDefaultParameters.Add(sourceParameterDefinition.Name, sourceParameterDefinition);
                    }
                    catch
                    {
                        throw new GcException(GcErrorCode.DuplicateDataSourceParameterNamesAreAllowed, (List<GcError>)null).AddInfo("duplicateDataSourceParameterName", sourceParameterDefinition.Name);
                    }
                }
                // Only caller keys that match a definition name, with case-sensitive comparison,
                // are applied; other keys are ignored. Each match replaces the entry with a copy
                // whose DefaultValue is the caller's value, so all later substitution reads
                // DefaultValue.
                if (dataSourceUserParameters != null)
                {
                    foreach (KeyValuePair<string, string> dataSourceUserParameter in dataSourceUserParameters)
                    {
                        if (dataSourceDefaultParameters.ContainsKey(dataSourceUserParameter.Key))
                        {
                            DataSourceParameterDefinition sourceParameterDefinition = dataSourceDefaultParameters[dataSourceUserParameter.Key];
                            string dataType = sourceParameterDefinition.DataType;
                            sourceParameterDefinition = dataSourceDefaultParameters[dataSourceUserParameter.Key];
                            string delimiter = sourceParameterDefinition.Delimiter;
                            sourceParameterDefinition = dataSourceDefaultParameters[dataSourceUserParameter.Key];
                            bool isMultivalued = sourceParameterDefinition.IsMultivalued;
                            sourceParameterDefinition = dataSourceDefaultParameters[dataSourceUserParameter.Key];
                            string name = sourceParameterDefinition.Name;
                            dataSourceDefaultParameters[dataSourceUserParameter.Key] = new DataSourceParameterDefinition()
                            {
                                Name = name,
                                DataType = dataType,
                                IsMultivalued = isMultivalued,
                                Delimiter = delimiter,
                                DefaultValue = dataSourceUserParameter.Value
                            };
                        }
                    }
                }
                // Each key is removed and then added back with its substituted value. Only the URI
                // is URL-encoded.
                if (connectionStringBuilder.TryGetValue("URI", out object obj))
                {
                    connectionStringBuilder.Remove("URI");
                    object rawURL = ReplaceURL(obj as string, dataSourceDefaultParameters, true);
                    connectionStringBuilder.Add("URI", rawURL);
                }
                if (connectionStringBuilder.TryGetValue("HttpHeaders", out object text))
                {
                    connectionStringBuilder.Remove("HttpHeaders");
                    text = ReplaceHeaders(text as string, dataSourceDefaultParameters);
                    connectionStringBuilder.Add("HttpHeaders", text);
                }
                if (connectionStringBuilder.TryGetValue("Payload", out object obj1))
                {
                    connectionStringBuilder.Remove("Payload");
                    string text1 = obj1 as string;
                    Dictionary<string, DataSourceParameterDefinition> defaultParameters = dataSourceDefaultParameters;
                    // text holds the HttpHeaders value after substitution, or null when that key
                    // is absent; in that case an empty string is deserialized instead.
                    string text2 = text != null ? text.ToString() : null;
                    if (text2 == null)
                        text2 = string.Empty;
                    List<WebConfigHeader> headers = JsonConvert.DeserializeObject<List<WebConfigHeader>>(text2);
                    object rawPayload = ReplacePayload(text1, defaultParameters, headers);
                    connectionStringBuilder.Add("Payload", rawPayload);
                }
                return connectionStringBuilder.ToString();
            }
            return connectionString;
        }

        private string ReplaceURL(string text, Dictionary<string, DataSourceParameterDefinition> dataSourceDefaultParameters, bool isEscape = false)
        {
            string url = NetSourceLoader._dataSourceReplaceRegex.Replace(text, match =>
            {
                bool flag = text.Substring(0, match.Index).Contains("?");
                DataSourceParameterDefinition parameterDefinition;
                if (!dataSourceDefaultParameters.TryGetValue(match.Groups[1].Value, out parameterDefinition))
                    throw new GcException(GcErrorCode.DataSourceURLParsingFailed, (List<GcError>)null).AddInfo("ParameterName", match.Groups[1].Value);
                string defaultValue = parameterDefinition.DefaultValue;
                if (!dataSourceDefaultParameters[match.Groups[1].Value].IsMultivalued)
                {
                    if (flag && isEscape)
                        return WebUtility.UrlEncode(defaultValue);
                    return defaultValue;
                }
                string delimiter = dataSourceDefaultParameters[match.Groups[1].Value].Delimiter;
                if (!string.IsNullOrEmpty(delimiter))
                    return string.Join(delimiter, defaultValue.Split(',', StringSplitOptions.None));
                string str3 = text.Split('&', '?').FirstOrDefault(t => t.Contains(match.Groups[0].Value));
                // Repeating the pair needs a "name=@param" form, so a placeholder that is not the
                // value of a query pair is rejected.
                if (!str3.Contains("="))
                    throw new GcException(GcErrorCode.UnsupportedURLQueryParameter, (List<GcError>)null).AddInfo("parameterName", match.Groups[1].Value);
                return string.Join("&" + str3.Replace(match.Groups[0].Value, ""), defaultValue.Split(',', StringSplitOptions.None));
            });
            // The Uri constructor checks that the substituted text is an absolute URI. A failure
            // reports the original template text, not the substituted text.
            try
            {
                return new Uri(url).ToString();
            }
            catch
            {
                throw new GcException(GcErrorCode.ParseSourceConnectionStringFailedDueToBadRequestURL, (List<GcError>)null).AddInfo("url", text);
            }
        }
        /// <summary>
        /// Values are inserted as plain text into the HttpHeaders JSON, with no encoding. Every
        /// placeholder must name a known parameter, or DataSourceURLParsingFailed is thrown.
        /// </summary>
        private string ReplaceHeaders(string text, Dictionary<string, DataSourceParameterDefinition> dataSourceDefaultParameters)
        {
            return NetSourceLoader._dataSourceReplaceRegex.Replace(text, match =>
            {
                DataSourceParameterDefinition parameterDefinition;
                if (dataSourceDefaultParameters.TryGetValue(match.Groups[1].Value, out parameterDefinition))
                    return parameterDefinition.DefaultValue;
                throw new GcException(GcErrorCode.DataSourceURLParsingFailed, (List<GcError>)null).AddInfo("undefinedDatasourceParameterName", match.Groups[1].Value);
            });
        }

        /// <summary>
        /// Single-valued parameters are inserted as they are. A multivalued parameter becomes a
        /// JSON array only when the headers declare the Content-Type "application/json". The header
        /// name is matched case-insensitively. Otherwise the raw comma-separated value is used.
        /// </summary>
        private string ReplacePayload(string text, Dictionary<string, DataSourceParameterDefinition> dataSourceDefaultParameters, List<WebConfigHeader> headers)
        {
            return NetSourceLoader._dataSourceReplaceRegex.Replace(text, match =>
            {
                DataSourceParameterDefinition parameterDefinition;
                if (dataSourceDefaultParameters.TryGetValue(match.Groups[1].Value, out parameterDefinition))
                {
                    string defaultValue = parameterDefinition.DefaultValue;
                    if (!dataSourceDefaultParameters[match.Groups[1].Value].IsMultivalued)
                        return defaultValue;
                    if (string.Equals(headers?.FirstOrDefault(h => string.Equals(h.Key, "Content-Type", StringComparison.InvariantCultureIgnoreCase))?.Value, "application/json", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            // A DataType outside the three cases leaves the items unchanged but
                            // still bracketed. Examples: int "1,2" gives "[1,2]", string "a,b"
                            // gives ["a","b"], float "1.50,2" gives "[1.5,2]", and boolean
                            // "true,false" gives "[true,false]".
                            switch (parameterDefinition.DataType.ToLowerInvariant())
                            {
                                case "integer":
                                case "int":
                                    // A missing DataType or an unparsable item is reported as an
                                    // array type failure. int.Parse uses the current culture,
                                    // and float values use the invariant culture.
                                    defaultValue = string.Join(",", defaultValue.Split(',', StringSplitOptions.None).Select(p => int.Parse(p)));
                                    break;
                                case "string":
                                    defaultValue = string.Join(",", defaultValue.Split(',', StringSplitOptions.None).Select(p => "\"" + p + "\""));
                                    break;
                                case "float":
                                    defaultValue = string.Join(",", defaultValue.Split(',', StringSplitOptions.None).Select(p => float.Parse(p, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
                                    break;
                            }
                        }
                        catch
                        {
                            throw new GcException(GcErrorCode.ProcessArrayedJsonDataTypeFailed, (List<GcError>)null).AddInfo("undefinedDatasourceParameterName", match.Groups[1].Value);
                        }
                        return "[" + defaultValue + "]";
                    }
                    return defaultValue;
                }
                throw new GcException(GcErrorCode.DataSourceURLParsingFailed, (List<GcError>)null).AddInfo("undefinedDatasourceParameterName", match.Groups[1].Value);
            });
        }

        /// <summary>
        /// Only the key's presence counts, so an empty value still returns true.
        /// </summary>
        public bool HasDataSourceParameters(string connectionString)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            object obj;
            return connectionStringBuilder.TryGetValue("DataSourceParameters", out obj);
        }

        public DataSourceParameterDefinition[] GetDataSourceParameters(
          string connectionString)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
            {
                ConnectionString = connectionString
            };
            string builderItem = TryGetBuilderItem(connectionStringBuilder, "DataSourceParameters");
            if (string.IsNullOrEmpty(builderItem))
                return new DataSourceParameterDefinition[0];
            try
            {
                DataSourceParameterDefinition[] sourceParameterDefinitionArray = JsonConvert.DeserializeObject<DataSourceParameterDefinition[]>(builderItem);
                List<DataSourceParameterDefinition> sourceParameterDefinitionList = new List<DataSourceParameterDefinition>();
                foreach (DataSourceParameterDefinition sourceParameterDefinition in sourceParameterDefinitionArray)
                {
                    if ((connectionStringBuilder.TryGetValue("URI", out object obj1) && obj1.ToString().Contains("@" + sourceParameterDefinition.Name)) || connectionStringBuilder.TryGetValue("HttpHeaders", out object obj2) && obj2.ToString().Contains("@" + sourceParameterDefinition.Name) || (connectionStringBuilder.TryGetValue("Payload", out var obj3) && obj3.ToString().Contains("@" + sourceParameterDefinition.Name)))
                        sourceParameterDefinitionList.Add(sourceParameterDefinition);
                }
                return sourceParameterDefinitionList.ToArray();
            }
            catch
            {
                throw new GcException(GcErrorCode.BadJsonWithDataSourceParameter, (List<GcError>)null).AddInfo("dataSourceParameterText", builderItem);
            }
        }

        /// <summary>
        /// The clone starts with no cached auth mode, settings or tokens.
        /// </summary>
        public override object Clone()
        {
            return new NetSourceLoader();
        }

        private static readonly Regex _dataSourceReplaceRegex = new Regex("@([A-z]\\w*?)\\b", RegexOptions.Compiled);

        /// <summary>
        /// Unknown is the initial state. LoadImpl treats it as not yet read.
        /// </summary>
        private enum AuthMode
        {
            OAuth2,
            Basic,
            Unknown,
        }
    }
}
