/*
 * Exposes configuration to clients without requiring sign-in. One action lists the server's fixed
 * endpoints followed by every endpoint declared by loaded plugin modules. Another reads the
 * "portal" module's settings schema and returns only the values present in configuration,
 * converted to JSON. A third returns the cached custom themes.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace Grapecity.Enterprise.Server.Controllers
{
    /// <summary>
    /// One row of the endpoint list; Licenseable and PluginKey are filled only for plugin
    /// endpoints, IsApp only from plugin data.
    /// </summary>
    public class EndPointEx
    {
        public string Url { get; set; }
        public bool AuthorizationRequired { get; set; }
        public bool IsApp { get; set; }
        public bool Licenseable { get; set; }
        public string PluginKey {get; set;}
    }

    /// <summary>
    /// Controller to provide configuration informations
    /// </summary>
    [Produces("application/json")]
    [Route("api/Config")]
    public class ConfigController : BaseController<ConfigController>
    {
        /// <summary>
        /// Endpoints of all loaded plugins
        /// </summary>
        [AllowAnonymous]
        [HttpGet("EndPoints")]
        [ProducesResponseType(typeof(IEnumerable<EndPointEx>), StatusCodes.Status200OK)]
        public ActionResult EndPoints([FromServices] PluginRepository plugins)
        {
            // Built-in routes come first; their IsApp and Licenseable stay false and PluginKey
            // stays null.
            var eps = new List<EndPointEx>
            {
                // Server endpoints
                new EndPointEx {Url = "/api/graphql", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/pluginassets", AuthorizationRequired = false},
                new EndPointEx {Url = "/api/upload", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/checkupdate", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/documents", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/collections", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/job", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/workerJob", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/queue", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/queuestats", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/auditlog", AuthorizationRequired = true},
                new EndPointEx {Url = "/admin/api", AuthorizationRequired = true},
                new EndPointEx {Url = "/swagger/server", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/theme", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/themefiles", AuthorizationRequired = false},
                new EndPointEx {Url = "/google/auth", AuthorizationRequired = true},
                new EndPointEx {Url = "/system/api", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/cluster", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/resource", AuthorizationRequired = true},
                new EndPointEx {Url = "/api/node", AuthorizationRequired = true}
            };

            // Each module contributes one entry per declared endpoint, tagged with the module key
            // and licence flag.
            eps.AddRange(plugins.Modules.SelectMany(m => m.EndPoints.Select(e => new EndPointEx
            {
                IsApp = e.IsApp,
                AuthorizationRequired = e.AuthorizationRequired,
                Licenseable = m.Licenseable,
                PluginKey = m.Key,
                Url = e.Url
            })));

            return Json(eps);
        }

        /// <summary>
        /// Configurations from app.settings at section 'Portal'
        /// </summary>
        [AllowAnonymous]
        [HttpGet("Portal")]
        [ProducesResponseType(typeof(Dictionary<string, object>), StatusCodes.Status200OK)]
        public IActionResult PortalSettings([FromServices] PluginRepository plugins, [FromServices] IConfigurationService configuration)
        {
            // Without the "portal" module, or without its "portal" settings group, the action
            // answers 404 instead of an empty object.
            var plugin = plugins.GetModule("portal");

            if (plugin == null)
            {
                return NotFound();
            }

            var settings = plugin.Settings.FirstOrDefault(s => s.Key == "portal");

            if (settings == null)
            {
                return NotFound();
            }

            var result = new Newtonsoft.Json.Linq.JObject();
            foreach (var entry in settings.Properties)
            {
                // Because the group key is "portal", a property with ValuePath "title" is read
                // from "portal:portal:title".
                var value = configuration[$"portal:{settings.Key}:{entry.ValuePath}"];
                // Properties with no configured value are left out of the result rather than sent
                // as null.
                if (value == null)
                {
                    continue;
                }
                // The raw string is converted by the property's own rules before becoming a JSON
                // token, so types such as numbers or booleans keep their JSON form.
                var val = entry.DeserializePropertyValue(value);
                result.Add(entry.ValuePath, Newtonsoft.Json.Linq.JToken.FromObject(val));
            }


            // The JObject is sent as prebuilt text, so the JSON content type and UTF-8 charset are
            // set by hand.
            var output = Content(result.ToString());
            output.ContentType = "application/json; charset=utf-8";

            return output;
        }

        /// <summary>
        /// All cached custom themes
        /// </summary>
        [AllowAnonymous]
        [HttpGet("CustomThemes")]
        [ProducesResponseType(typeof(IEnumerable<CustomThemeDTO>), StatusCodes.Status200OK)]
        public IActionResult CustomThemeSettings([FromServices] ICustomThemeCache themeCache)
        {
            return Json(themeCache.GetAll());
        }
    }
}
