/*
 * Admin API for reading and saving per-plugin settings groups, with storage delegated to
 * SystemSettingHelper. Reads go through GetConfigObject, and several fixed routes read particular
 * groups. The SMTP-domain route falls back to a default with validation off instead of returning
 * 404. SetConfigObjectAction resolves the plugin and group, building the email-domain-validation
 * group itself when it is not declared. Unless the request asks for parent settings, it then runs
 * the worker-queue, field and SMTP portal-URI checks before saving in a local-admin storage
 * session. Other routes list component versions and the available values of a property.
 */
using GrapeCity.Enterprise.Identity.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.Enterprise.Identity.Extensions;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Helpers;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace Server.Areas.Admin.Controllers
{
    /// <summary>
    /// Default payload for the email-domain-validation group; its constants give the plugin and
    /// group keys under which the group is read and saved.
    /// </summary>
    public class EmailDomainValidationModel
    {
        public const string PluginKey = "server";
        public const string SettingsGroupKey = "emailDomainValidation";

        public EmailDomainValidationModel()
        {
            EmailDomainValidation = false;
        }

        public EmailDomainValidationModel(bool emailDomainValidation, string emailDomains)
        {
            EmailDomainValidation = emailDomainValidation;
            EmailDomains = emailDomains;
        }

        public bool EmailDomainValidation { get; set; }

        public string EmailDomains { get; set; }
    }


    /// <summary>
    /// Responses are never cached, so a read made right after a save is served fresh.
    /// </summary>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    [Produces("application/json")]
    [Area("Admin")]
    [Route("admin/api/settings")]
    public class SettingsController : BaseController<SettingsController>
    {
        private readonly PluginRepository _pluginRepository;

        public SettingsController(PluginRepository pluginRepository)
        {
            _pluginRepository = pluginRepository;
        }

        /// <summary>
        /// 查询模块列表
        /// </summary>
        [HttpGet]
        [Authorize("OrgAdmin")]
        public ActionResult Index()
        {
            // Returns every module's key together with its declared settings groups.
            var comingData = _pluginRepository.Modules.Select(plugin => new
            {
                plugin.Key,
                plugin.Settings
            });

            return Json(comingData);
        }

        /// <summary>
        /// 获取指定模块的配置
        /// </summary>
        [HttpGet("{pluginKey}/{settingsGroupKey}")]
        [Authorize("OrgAdmin")]
        [ProducesResponseType(typeof(SettingsModel), 200)]
        public IActionResult GetConfigObjectAction(string pluginKey, string settingsGroupKey, [FromServices] IStorageSessionFactory sessionFactory, [FromServices] IConfigurationService configuration)
        {
            var result = GetConfigObject(pluginKey, settingsGroupKey, null, sessionFactory, configuration);
            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        private SettingsModel GetConfigObject(string pluginKey, string settingsGroupKey, string[] props, IStorageSessionFactory sessionFactory, IConfigurationService configuration)
        {
            return SystemSettingHelper.GetConfigObject(pluginKey, settingsGroupKey, props, _pluginRepository, User, sessionFactory, configuration);
        }

        /// <summary>
        /// Unlike the OrgAdmin routes, this one and the next two only require a signed-in user.
        /// </summary>
        [HttpGet("smtp/domain")]
        [Authorize]
        [ProducesResponseType(typeof(SettingsModel), 200)]
        public IActionResult GetSMTPDomainSetting([FromServices] IStorageSessionFactory sessionFactory, [FromServices] IConfigurationService configuration)
        {
            var result = GetConfigObject(EmailDomainValidationModel.PluginKey, EmailDomainValidationModel.SettingsGroupKey, null, sessionFactory, configuration);

            // When nothing is stored, the caller gets a default with EmailDomainValidation false
            // and EmailDomains null rather than a 404.
            if (result == null)
            {
                var emailDomains = new EmailDomainValidationModel();
                result = new SettingsModel(EmailDomainValidationModel.PluginKey, EmailDomainValidationModel.SettingsGroupKey, true, JObject.FromObject(emailDomains));
            }

            return Ok(result);
        }

        [HttpGet("scheduleSettings")]
        [Authorize]
        [ProducesResponseType(typeof(SettingsModel), 200)]
        public IActionResult GetScheduleSettings([FromServices] IStorageSessionFactory sessionFactory, [FromServices] IConfigurationService configuration)
        {
            var result = GetConfigObject("server", "scheduleSettings", new string[] { "disableManualAndOneTimeTask", "disableFileShare", "hideLocalStorageInSchedulerTask" }, sessionFactory, configuration);
            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        [HttpGet("data/dataProviders")]
        [Authorize]
        [ProducesResponseType(typeof(SettingsModel), 200)]
        public IActionResult GetDataProvidersSettings([FromServices] IStorageSessionFactory sessionFactory, [FromServices] IConfigurationService configuration)
        {
            var result = GetConfigObject("data", "dataProviders", new string[] { "disabledDataProviders" }, sessionFactory, configuration);
            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        /// <summary>
        /// Serializes the token with the property's own serializer and parses the text as a double;
        /// a null bound is open on that side. Example: with min 1 and max null, "5" passes, "0"
        /// fails, and text that is not a number fails.
        /// </summary>
        private bool ValidateRange(Func<object, string> serialize, JToken j, double? min, double? max)
        {
            var s = serialize(j);

            if (double.TryParse(s, out var value))
            {
                var realMin = min ?? double.NegativeInfinity;
                var realMax = max ?? double.PositiveInfinity;
                return (realMin <= value) && (value <= realMax);
            }

            return false;
        }

        /// <summary>
        /// Despite the name, this returns true when the value is invalid: an enum_ typed property
        /// whose serialized value, with surrounding double quotes trimmed, matches none of the
        /// AvailableValues values exactly. Non-enum properties always pass.
        /// </summary>
        private bool InvalidateEnumValue(Func<object, string> serialize, PropertyDescriptor prop, JToken j)
        {
            if (!prop.Type.StartsWith("enum_"))
            {
                return false;
            }

            var s = serialize(j);
            var scopes = prop.AvailableValues.Values;
            if (scopes.Contains(s.Trim('\"')))
            {
                return false;
            }

            return true;
        }

        private bool HasInvalidFieldValue(SettingsGroup settingsGroup, JObject value)
        {
            // mailProtocol is read only for the SMTP group (key compared case-insensitively);
            // every other group gets an empty string and so uses the second branch of
            // MissingRequiredProp.
            var mailProto = settingsGroup.Key.ToUpper() == "SMTP" ? value.Value<string>("mailProtocol") : "";

            // With mailProtocol SMTP, required properties whose path does not start with "google"
            // must be present. Otherwise only required properties whose path starts with "google"
            // are enforced, so a required non-google property may be absent.
            bool MissingRequiredProp(PropertyDescriptor prop)
            {
                if (mailProto.Equals("SMTP", StringComparison.OrdinalIgnoreCase))
                {
                    return !prop.ValuePath.StartsWith("google") && prop.IsRequired && value[prop.ValuePath] is null;
                }

                return prop.ValuePath.StartsWith("google") && prop.IsRequired && value[prop.ValuePath] is null;
            }

            bool InvalidPropValueRange(PropertyDescriptor prop)
            {
                if (prop.MinValue.HasValue || prop.MaxValue.HasValue)
                {
                    return !ValidateRange(prop.SerializePropertyValue, value[prop.ValuePath], prop.MinValue, prop.MaxValue);
                }

                return false;
            }

            foreach (var prop in settingsGroup.Properties)
            {
                // The first property that fails any check rejects the whole payload; the checks
                // short-circuit in the order shown.
                if (MissingRequiredProp(prop) || InvalidPropValueRange(prop) || InvalidateEnumValue(prop.SerializePropertyValue, prop, value[prop.ValuePath]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Saving server/smtp (keys compared case-insensitively) requires a non-blank
        /// portal:portal:PortalUri configuration value.
        /// </summary>
        private bool InvalidEmailSettingPrerequisite(string pluginKey, string settingsGroupKey, IConfiguration configuration)
        {
            return (pluginKey.ToLower() == "server") && (settingsGroupKey.ToLower() == "smtp")
                && string.IsNullOrWhiteSpace(configuration["portal:portal:PortalUri"]);
        }

        /// <summary>
        /// 修改指定模块的配置
        /// </summary>
        [HttpPost("{pluginKey}/{settingsGroupKey}")]
        [Authorize("OrgAdmin")]
        [ProducesResponseType(typeof(SettingsSetModel), 200)]
        [RequestSizeLimit(104857600)]
        public ActionResult SetConfigObjectAction(string pluginKey, string settingsGroupKey,
            [FromBody] SettingsSetModel value, [FromServices] IConfigurationService configuration, [FromServices] IStorageSessionFactory sessionFactory)
        {
            if (value is null || value.Data is null)
            {
                return BadRequest("Invalid settings.");
            }

            var plugin = _pluginRepository.GetModule(pluginKey);
            if (plugin is null)
            {
                return NotFound();
            }

            // Group keys are matched case-sensitively here, whereas the email-domain fallback
            // below compares keys ignoring case.
            var settingsGroup = plugin.Settings.FirstOrDefault(s => s.Key == settingsGroupKey);

            if (settingsGroup is null)
            {
                if (pluginKey.IgnoreCaseEquals("server") && settingsGroupKey.IgnoreCaseEquals("emailDomainValidation"))
                {
                    // Built on the fly, with a bool and a string property, so the email-domain
                    // settings can be validated and saved even though the server plugin does not
                    // list this group.
                    settingsGroup = new SettingsGroup
                    {
                        Key = EmailDomainValidationModel.SettingsGroupKey,
                        Name = "EmailDomainValidationSettings",
                        Properties = new[]
                        {
                            new PropertyDescriptor(nameof(EmailDomainValidationModel.EmailDomainValidation),"bool","emailDomainValidation"),
                            new PropertyDescriptor(nameof(EmailDomainValidationModel.EmailDomains),"string","emailDomains")
                        }
                    };
                }
                else
                {
                    return NotFound();
                }
            }

            // When UseParentSettings is set, all three checks are skipped and the data goes to
            // SetConfigObject unchecked.
            if (!value.UseParentSettings)
            {
                var checkResult = CheckWorkerQueueConfig(settingsGroup, value.Data);
                if (checkResult != null)
                {
                    return checkResult;
                }
            }

            if (!value.UseParentSettings && HasInvalidFieldValue(settingsGroup, value.Data))
            {
                return BadRequest("Some required fields are not set or invalid.");
            }

            if (!value.UseParentSettings && InvalidEmailSettingPrerequisite(pluginKey, settingsGroupKey, configuration))
            {
                return BadRequest(new { Key = "PortalUriRequiedForSmtpSettings", Message = "Portal URI is required when saving the SMTP settings." });
            }

            // The write runs under the local admin storage identity, and the session is disposed
            // as soon as it completes.
            using (var session = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                SystemSettingHelper.SetConfigObject(pluginKey, settingsGroup, value, User, configuration, session);
            }

            if (value.UseParentSettings)
            {
                // Read back after saving so the response carries the values now in effect rather
                // than the submitted payload.
                var result = GetConfigObject(pluginKey, settingsGroup.Key, null, sessionFactory, configuration);
                return Json(result);
            }

            return Json(value);
        }

        /// <summary>
        /// Returns null to mean valid for every group other than QUEUE (case-insensitive). Both
        /// limits are inclusive: maxExecLimit must be 0 to 2147481 and maxWorkerTasks 0 to 100. For
        /// example, 101 tasks returns WorkerTaskMaxCountIsInvalid.
        /// </summary>
        private BadRequestObjectResult CheckWorkerQueueConfig(SettingsGroup settingsGroup, JObject data)
        {
            var upperKey = settingsGroup.Key.ToUpper();
            //worker queue
            if (upperKey != "QUEUE")
            {
                return null;
            }

            int maxExecLimit = int.Parse(data.Value<string>("maxExecLimit"));
            if (maxExecLimit > 2147481 || maxExecLimit < 0)
            {
                return BadRequest(new { Key = "WorkerJobMaxExecTimeIsInvalid", Message = "Maximal exec time should be between 0 and 2147481." });
            }

            int maxWorkerTasks = int.Parse(data.Value<string>("maxWorkerTasks"));
            if (maxWorkerTasks > 100 || maxWorkerTasks < 0)
            {
                return BadRequest(new { Key = "WorkerTaskMaxCountIsInvalid", Message = "Task per worker should be between 0 and 100." });
            }

            return null;
        }

        private static Version GetAssemblyVersion(IServerPlugin plugin)
        {
            // Reports the version of the assembly that defines the plugin's runtime type, not the
            // server's version.
            return plugin.GetType().GetTypeInfo().Assembly.GetName().Version;
        }

        /// <summary>
        /// 查询组件的版本号
        /// </summary>
        [HttpGet("Versions")]
        [Authorize("OrgAdmin")]
        public ActionResult Versions([FromServices] PluginRepository pluginRepo)
        {
            string cyravexVersion = Startup.CyravexVersion;
            var serverVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString();
            var pluginVersions = new Dictionary<string, string>();
            // Keyed by module name; Add throws if two modules share a name.
            foreach (var plugin in pluginRepo)
            {
                pluginVersions.Add(plugin.Module.Name, GetAssemblyVersion(plugin.Module).ToString());
            }
            return Json(new { CyravexVersion = cyravexVersion, ServerVersion = serverVersion, PluginVersions = pluginVersions });
        }

        /// <summary>
        /// 获取指定模块与路径下的可用值列表
        /// </summary>
        [HttpGet("values/{pluginKey}/{settingsGroupKey}/{valuePath}")]
        [Authorize("OrgAdmin")]
        [ProducesResponseType(typeof(IDictionary<string, string>), 200)]
        public IActionResult GetConfigAvailableValues(string pluginKey, string settingsGroupKey, string valuePath)
        {
            var plugin = _pluginRepository.GetModule(pluginKey);
            if (plugin is null)
            {
                return NotFound();
            }
            var settingsGroup = plugin.Settings.FirstOrDefault(s => s.Key == settingsGroupKey);
            if (settingsGroup is null)
            {
                return NotFound();
            }
            // The value path must match exactly; a miss at the plugin, group or property level
            // returns 404.
            var propertyDescriptor = settingsGroup.Properties.FirstOrDefault(p => p.ValuePath == valuePath);

            if (propertyDescriptor is null)
            {
                return NotFound();
            }

            return Json(propertyDescriptor.AvailableValues);
        }
    }
}
