/*
 * Validates an uploaded language-resource table against the languages the tenant supports. The
 * supported list comes from a GraphQL query posted through an HTTP loopback, with the path
 * prefixed by the configured PathBase. GetSupportLanguages converts every failure into
 * CanNotGetSupportLanguagesException: code 300016 for errors reported by the query or thrown
 * during the call, and 300017 for responses of the wrong shape. CheakLanguageResourceViewModel
 * runs its checks cheapest first: null, empty, unsupported language (the only network call),
 * duplicate keys, then row length. It returns the first error model it finds, or null when the
 * table is valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Belrovan.SharedResources.Plugin.ViewModels;
using Belrovan.SharedResources.Plugin.ErrorHandling;
using Newtonsoft.Json.Linq;
using Belrovan.SharedResources.Plugin.GetSupportLanguagesException;

namespace Belrovan.SharedResources.Plugin.Services
{
    public class LanguageResourceService : ILanguageResourceService
    {
        public IConfiguration _configuration { get; set; }

        public IHttpLoopback2 _httpLoopback { get; set; }

        public ILogger _logger { get; set; }

        public LanguageResourceService(IConfiguration configuration, IHttpLoopback2 httpLoopback, ILoggerFactory loggerFactory)
        {
            this._configuration = configuration;
            this._httpLoopback = httpLoopback;
            // A null logger factory leaves _logger null.
            this._logger = loggerFactory?.CreateLogger<LanguageResourceService>();
        }

        /// <summary>
        /// Normalizes PathBase to one leading slash and no trailing slash: "app/" or "/app/" both
        /// give "/app". A blank or absent setting gives "", so the request goes to "/api/graphql".
        /// </summary>
        private string GetPathBase()
        {
            string trimmed = this._configuration["PathBase"];
            if (!string.IsNullOrWhiteSpace(trimmed))
            {
                trimmed = "/" + trimmed.Trim('/');
            }
            else
            {
                trimmed = string.Empty;
            }
            return trimmed;
        }

        /// <summary>
        /// Treats an absent property (the JToken indexer yields null), an explicit JSON null and an
        /// undefined token as the same missing value.
        /// </summary>
        private static bool IsMissing(JToken token)
        {
            return token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined;
        }

        /// <summary>
        /// Get base language code list which Tenant support
        /// </summary>
        public async System.Threading.Tasks.Task<List<string>> GetSupportLanguages()
        {
            try
            {
                var pathBase = GetPathBase();
                using (var apiRequest = new HttpRequestMessage(HttpMethod.Post, pathBase + "/api/graphql"))
                {
                    apiRequest.Content = new StringContent("{\"query\":\"query { languages { languageCode  } } \"}", Encoding.UTF8, "application/json");
                    // Send
                    var apiResponse = await _httpLoopback.SendAsync(apiRequest, HttpCompletionOption.ResponseContentRead, true);
                    // A non-success status skips parsing and reaches the 300017 throw at the end
                    // of the using block.
                    if (apiResponse.IsSuccessStatusCode)
                    {
                        var content = await apiResponse.Content.ReadAsStringAsync();
                        var jobject = JObject.Parse(content);
                        var dataToken = jobject["data"];
                        //has data node
                        if (!IsMissing(dataToken))
                        {
                            var languagesToken = dataToken["languages"];
                            if (!IsMissing(languagesToken))
                            {
                                // Every entry must carry languageCode; a single missing one aborts
                                // the whole list with 300017. ToList forces the lazy Select here,
                                // inside the try.
                                List<string> data = languagesToken.Select(item =>
                                {
                                    if (IsMissing(item["languageCode"]))
                                    {
                                        throw new CanNotGetSupportLanguagesException(300017, "Incorrect return format for query language resources");
                                    }
                                    return item["languageCode"].ToString();
                                }).ToList();
                                return data;
                            }
                            throw new CanNotGetSupportLanguagesException(300017, "Incorrect return format for query support languages");
                        }
                        else
                        {
                            //has error node
                            var errors = jobject["errors"];
                            // With no data node, the GraphQL errors are joined by commas into a
                            // 300016 exception, e.g. messages "a" and "b" give "a,b". The lookup
                            // uses the key "Message" with a capital M.
                            if (!IsMissing(errors))
                            {
                                var message = string.Join(",", errors.Select(item =>
                                {
                                    if (IsMissing(item["Message"]))
                                    {
                                        throw new CanNotGetSupportLanguagesException(300017, "Incorrect return format for query support languages");
                                    }
                                    return item["Message"].ToString();
                                }));
                                throw new CanNotGetSupportLanguagesException(300016, message);
                            }
                            throw new CanNotGetSupportLanguagesException(300017, "Incorrect return format for query support languages");
                        }
                    }
                    throw new CanNotGetSupportLanguagesException(300017, "Incorrect status code on loopback get support languages ");
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Get support language code failed.");
                // Every failure is logged. An exception of exactly this type is rethrown to keep
                // its code; anything else, including a subclass, HTTP error or JSON parse error,
                // is wrapped as 300016 with its message.
                if (e.GetType() == typeof(CanNotGetSupportLanguagesException))
                {
                    throw;
                }
                throw new CanNotGetSupportLanguagesException(300016, e.Message);
            }
        }

        /// <summary>
        /// Cheak whether the LanguageResourceViewModel is right.
        /// </summary>
        public async Task<ErrorModel> CheakLanguageResourceViewModel(LanguageResourceViewModel model)
        {
            if (model == null || model.Languages == null || model.Data == null)
            {
                return new LanguageResourceIsNullError();
            }
            int languageCount = model.Languages.Count;
            List<List<string>> datas = model.Data;
            if (languageCount == 0 || datas.Count == 0)
            {
                return new LanguageResourceIsEmptyError();
            }
            // Runs only after the cheap checks pass. Failures here propagate as exceptions rather
            // than becoming an ErrorModel. Contains uses exact string equality, so "EN" does not
            // match "en".
            var supportLanguages = await GetSupportLanguages();
            foreach (var language in model.Languages)
            {
                if (!supportLanguages.Contains(language))
                {
                    return new LanguageResourceLanguageNotSupportError(language);
                }
            }

            // The first cell of each row is its key. This runs before the row checks, so null or
            // empty rows are skipped here and reported as a count error below.
            var keys = datas.Where(item => item != null && item.Count > 0).Select(item => item[0]).ToList();
            // Keys ["a","b","a"] give 2 distinct against 3 total, so this error is returned. A
            // table with both duplicate keys and bad row lengths reports the duplicates.
            if (keys.Distinct().Count() != keys.Count())
            {
                return new LanguageResourceKeyRepeatError();
            }
            foreach (var data in datas)
            {
                // Each row needs its key plus one cell per language: with 2 languages every row
                // must have exactly 3 cells.
                if (data == null || data.Count == 0 || data.Count != languageCount + 1)
                {
                    return new LanguageResourceCountNotMatchError();
                }
            }
            // null signals that the model passed every check.
            return null;
        }
    }
}
