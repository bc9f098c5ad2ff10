/*
 * Admin API endpoints that let a signed-in administrator send a test email, send a test app
 * message, and list contacts for an app-message channel. Each endpoint either uses the settings in
 * the request body or, when the body asks for the parent's settings, reads them from
 * IConfiguration. It finds them by passing the tenant id path from the user's claims to
 * GetValidKey, which picks the nearest ancestor tenant that keeps its own settings.
 * BuildSettingDictionary turns app-message settings into the key/value form that the channel
 * factory's temp store takes. Failures come back as an OK response with result false, not as HTTP
 * error codes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.Messages.EmailService;
using Grapecity.Enterprise.Server.Services.NotificationCenter;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Storage.Facade;
using IdentityModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using MailAddress = System.Net.Mail.MailAddress;
using MailMessage = System.Net.Mail.MailMessage;

namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    /// <summary>
    /// Each action gets its services through [FromServices] parameters, so the controller holds no
    /// per-request state of its own.
    /// </summary>
    public class ScheduleController : BaseController<ScheduleController>
    {
        #region Nested classes

        /// <summary>
        /// Request body for the app-message test and contact endpoints. ChannelId carries a
        /// "channel$" prefix, which is stripped to get the application name.
        /// </summary>
        public class NotificationViewModel
        {
            public string ChannelId { get; set; } = null!;
            public NotificationConfigViewModel NotificationConfigViewModel { get; set; } = null!;
            /// <summary>
            /// When true, the config fields sent in the body are overwritten with values from the
            /// nearest ancestor tenant's stored settings.
            /// </summary>
            public bool UseParentAppMsgSettings { get; set; }
            /// <summary>
            /// Address of the single recipient of the test app message.
            /// </summary>
            public string ContactAddress { get; set; } = null!;
        }

        /// <summary>
        /// Holds the fields of every channel kind at once. BuildSettingDictionary passes on only
        /// those that belong to the chosen application name. Subject and Content are read only when
        /// a test message is built.
        /// </summary>
        public class NotificationConfigViewModel
        {
            public string AppKey { get; set; } = null!;
            public string AppSecret { get; set; } = null!;
            public string AgentId { get; set; } = null!;
            public string CorpId { get; set; } = null!;
            public string Secret { get; set; } = null!;
            public string Slack_UserOAuthToken { get; set; } = null!;
            public string MS_AppId { get; set; } = null!;
            public string MS_TenantId { get; set; } = null!;
            public string MS_Username { get; set; } = null!;
            public string MS_Password { get; set; } = null!;
            public string Subject { get; set; } = null!;
            public string Content { get; set; } = null!;
        }

        /// <summary>
        /// Request body for the email test. With UseParentSmtpSettings set, the server, credential
        /// and sender fields are replaced from configuration, and only the recipient, subject and
        /// body are taken from the request.
        /// </summary>
        public class EmailSettingViewModel
        {
            /// <summary>
            /// Parsed case-insensitively into EmailSenderType. An empty value is treated as "smtp".
            /// </summary>
            public string MailProtocol { get; set; } = null!;
            public string GoogleClientID { get; set; } = null!;
            public string GoogleClientSecret { get; set; } = null!;
            /// <summary>
            /// JSON object that maps names to TokenResponse values. Only the entry under
            /// "google_apis_user_account" is read.
            /// </summary>
            public string? GoogleTokens { get; set; }
            public string SmtpServerAddress { get; set; } = null!;
            public int SmtpServerPort { get; set; }
            public bool EnableSSL { get; set; }
            public string Login { get; set; } = null!;
            public string Password { get; set; } = null!;
            public string SenderName { get; set; } = null!;
            public string SenderEmail { get; set; } = null!;
            public string RecipientEmail { get; set; } = null!;
            public string EmailSubject { get; set; } = null!;
            public string EmailBody { get; set; } = null!;
            public bool UseParentSmtpSettings { get; set; }
        }
        #endregion
        #region methods
        /// <summary>
        /// Binds the non-public instance method CreateEmailSender(EmailSenderType,
        /// Func&lt;EmailSenderOptions&gt;) to an open-instance delegate, so the provider instance
        /// is passed as the first argument. The method is looked up once when the type is
        /// initialized, and each request then makes a plain delegate call.
        /// </summary>
        private static readonly Func<DefaultEmailSenderProvider, EmailSenderType, Func<EmailSenderOptions>, IMessageSender> CreateEmailSender =
            (typeof(DefaultEmailSenderProvider)
                .GetMethod("CreateEmailSender", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EmailSenderType), typeof(Func<EmailSenderOptions>) }, Array.Empty<ParameterModifier>())!
                .CreateDelegate(typeof(Func<DefaultEmailSenderProvider, EmailSenderType, Func<EmailSenderOptions>, IMessageSender>))
                as Func<DefaultEmailSenderProvider, EmailSenderType, Func<EmailSenderOptions>, IMessageSender>)!;

        /// <summary>
        /// Builds an email sender from either the posted settings or the inherited ones and sends
        /// one message to RecipientEmail. It answers result true with a message key on success, and
        /// result false for bad input or any exception.
        /// </summary>
        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpPost("/admin/api/schedule/testEmailSetting")]
        public async Task<ActionResult> TestEmailSetting([FromBody] EmailSettingViewModel setting,
            [FromServices] IConfiguration configuration, 
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] IConfigurationService configurationService,
            [FromServices] IDataStoreProvider dataStoreProvider,
            [FromServices] IFlowMetaDataProvider flowMetaDataProvider,
            [FromServices] GrapeCity.Enterprise.Storage.Facade.IStorageSession session)
        {
            EmailSettingViewModel? actualSetting = setting;

            // A body that uses its own settings must name a sender email. With parent settings the
            // sender email comes from configuration later, so an empty one is allowed here.
            if (actualSetting == null || (!actualSetting.UseParentSmtpSettings && string.IsNullOrWhiteSpace(actualSetting.SenderEmail)))
            {
                return Ok(new { result = false });
            }
            EmailSenderType emailType = EmailSenderType.SMTP;
            TokenResponse? actualTokens = null;
            string? tenantId = null;
            if (String.IsNullOrEmpty(actualSetting.MailProtocol))
            {
                actualSetting.MailProtocol = "smtp";
            }

            try
            {
                if (!actualSetting.UseParentSmtpSettings)
                {
                    // ignoreCase is true, so "smtp" and "SMTP" both parse. A name that is not in
                    // the enum ends the request with result false.
                    if (!Enum.TryParse(actualSetting.MailProtocol, true, out emailType))
                    {
                        return Ok(new { result = false });
                    }

                    if (emailType == EmailSenderType.GoogleAPI)
                    {
                        if (String.IsNullOrEmpty(actualSetting.GoogleTokens))
                        {
                            return Ok(new { result = false });
                        }

                        var tokenResponses = JsonConvert.DeserializeObject<Dictionary<string, TokenResponse>>(actualSetting.GoogleTokens);
                        // The null-conditional call yields null when the JSON deserialized to
                        // null. Comparing against true therefore treats a null map and a missing
                        // key the same way.
                        if (tokenResponses?.TryGetValue("google_apis_user_account", out actualTokens) != true)
                        {
                            return Ok(new { result = false });
                        }


                        // The caller's own tenant id, read case-insensitively from the claims. The
                        // options factory later uses it to scope the temp data store.
                        tenantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
                    }
                }
                else
                {
                    var tenantIdPath = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$IdPath", StringComparison.OrdinalIgnoreCase))?.Value;
                    if (String.IsNullOrEmpty(tenantIdPath))
                    {
                        return Ok(new { result = false });
                    }
                    var currentTentantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
                    // Ancestors are reversed so the nearest one comes first, and the caller's own
                    // id is dropped. For example, path "/a/b/c" with current id "c" yields b, then
                    // a. The Where filter is lazy and runs when GetValidKey enumerates the
                    // sequence.
                    var tenantIds = tenantIdPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Reverse();
                    if (!String.IsNullOrEmpty(currentTentantId))
                    {
                        tenantIds = tenantIds.Where(p => p != currentTentantId);
                    }
                    string? usedTenantId;
                    // If tenant b keeps its own SMTP settings, this returns "b:server:smtp" with
                    // usedTenantId "b". If no ancestor qualifies, it returns "server:smtp"
                    // unchanged with usedTenantId null.
                    var key = GetValidKey("server:smtp", tenantIds, session, out usedTenantId);
                    // A null value means nothing is configured under the chosen key, so the test
                    // fails. An empty string falls back to smtp, matching the default used for
                    // posted settings.
                    string? emailTypeStr = configuration[key + ":mailProtocol"];
                    if (emailTypeStr == null)
                    {
                        return Ok(new { result = false });
                    }
                    if (emailTypeStr.Length == 0)
                    {
                        emailTypeStr = "smtp";
                    }
                    // Unlike the posted path, Enum.Parse throws on an unknown name. The throw is
                    // caught below and turned into result false.
                    emailType = (EmailSenderType)Enum.Parse(typeof(EmailSenderType), emailTypeStr, true);
                    actualSetting.SenderEmail = configuration[key + ":senderEmail"];
                    actualSetting.SenderName = configuration[key + ":senderName"];

                    if (emailType == EmailSenderType.SMTP)
                    {
                        actualSetting.Login = configuration[key + ":Login"];
                        actualSetting.Password = configuration[key + ":Password"];
                        actualSetting.SmtpServerAddress = configuration[key + ":ServerAddress"];
                        // int.Parse and bool.Parse throw on a missing or malformed value, which
                        // ends in the catch block's false result.
                        actualSetting.SmtpServerPort = int.Parse(configuration[key + ":ServerPort"]);
                        actualSetting.EnableSSL = bool.Parse(configuration[key + ":EnableSsl"]);
                    }
                    else
                    {
                        // Every non-SMTP type takes this branch. The client id and secret come
                        // from configuration, and the tokens come from the configuration data
                        // store of the tenant whose settings were chosen.
                        actualSetting.GoogleClientID = configuration[key + ":googleClientId"];
                        actualSetting.GoogleClientSecret = configuration[key + ":googleClientSecret"];
                        IDataStore dataStore = dataStoreProvider.CreateDataStore(DataStoreType.Configuration, usedTenantId, false);
                        actualTokens = await dataStore.GetAsync<TokenResponse>("google_apis_user_account");
                        // No stored user-account tokens for that tenant means the Google sender
                        // cannot authenticate, so the request stops here.
                        if (actualTokens == null)
                        {
                            return Ok(new { result = false });
                        }

                        tenantId = usedTenantId;
                    }
                }

                // This options factory is passed to the sender creator instead of being built
                // here. It reads the captured locals (actualSetting, emailType, actualTokens,
                // tenantId) when it runs, so it sees the values filled in above.
                Func<EmailSenderOptions> emailSenderOptions = () =>
                {
                    EmailSenderOptions options = new EmailSenderOptions();
                    var portalUrl = configurationService["portal:portal:portalUri"];
                    options.PortalUrl = portalUrl;
                    options.SenderEmail = actualSetting.SenderEmail;
                    options.SenderName = actualSetting.SenderName;

                    if (emailType == EmailSenderType.GoogleAPI)
                    {
                        // For the Google path, the chosen tokens are put in a temp store under
                        // "testEmailSetting". The flow metadata is built with that same key and
                        // store, so the authorization flow looks up its tokens there.
                        IDataStore tempDataStore = dataStoreProvider.CreateDataStore(DataStoreType.Temp, tenantId, true);

                        tempDataStore.StoreAsync("testEmailSetting", actualTokens);

                        FlowMetaData flowMetaData = flowMetaDataProvider.CreateFlowMetaData(actualSetting.GoogleClientID, actualSetting.GoogleClientSecret, "testEmailSetting", tempDataStore, false);
                        options.FlowMetaData = flowMetaData;
                        emailType = EmailSenderType.GoogleAPI;
                    }
                    else
                    {
                        options.Login = actualSetting.Login;
                        options.Password = actualSetting.Password;
                        options.ServerAddress = actualSetting.SmtpServerAddress;
                        // Port and SSL flag are passed to the sender options as strings, for
                        // example 587 becomes "587" and true becomes "True".
                        options.ServerPort = actualSetting.SmtpServerPort.ToString();
                        options.EnableSsl = actualSetting.EnableSSL.ToString();
                    }
                    return options;
                };
                var message = new MailMessage
                {
                    Subject = actualSetting.EmailSubject,
                    Body = actualSetting.EmailBody,
                };
                // With parent settings, From is left unset. The sender identity reaches the sender
                // only through the options' SenderEmail and SenderName.
                if (!actualSetting.UseParentSmtpSettings)
                {
                    // The MailAddress constructor throws on a malformed address, which the catch
                    // block turns into result false.
                    message.From = string.IsNullOrEmpty(actualSetting.SenderName) ? new MailAddress(actualSetting.SenderEmail) : new MailAddress(actualSetting.SenderEmail, actualSetting.SenderName);
                }
                // MailAddressCollection.Add parses the string, so an empty or malformed recipient
                // also throws into the catch block.
                message.To.Add(actualSetting.RecipientEmail);
                // A fresh provider is built from the injected services only to serve as the target
                // instance of the reflected CreateEmailSender delegate.
                var emailSenderProvider = new DefaultEmailSenderProvider(configurationService, serviceProvider);
                IMessageSender emailSender = CreateEmailSender(emailSenderProvider, emailType, emailSenderOptions);
                EmailMessage emailMessage = new EmailMessage(message);

                await emailSender.SendMessageAsync(emailMessage);
                // On success the response carries a message key, not literal text.
                return Ok(new { result = true, message = "SendTestMailSuccess" });
            }
            catch (Exception e)
            {
                // Any failure is logged, and the client sees only result false.
                Logger.Error(e, "send email failed.");
                return Ok(new { result = false });
            }
        }

        /// <summary>
        /// Sends one test notification through the channel named by ChannelId. It uses posted
        /// credentials or ones inherited from an ancestor tenant, and stops waiting on the send
        /// token after 30 seconds.
        /// </summary>
        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpPost("/admin/api/schedule/testAppMessageSetting")]
        public async Task<ActionResult> TestAppMessageSetting([FromBody] NotificationViewModel appSetting,
            [FromServices] IConfiguration configuration,
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] IConfigurationService configurationService,
            [FromServices] IFlowMetaDataProvider flowMetaDataProvider,
            [FromServices] GrapeCity.Enterprise.Storage.Facade.IStorageSession session,
            [FromServices] INotificationChannelProviderFactory notificationChannelProviderFactory)
        {
            var actualNViewModel = appSetting;
            // Null when the body is null. The null check below returns before it is used. With
            // parent settings, this same object is overwritten field by field.
            NotificationConfigViewModel actualViewModel = appSetting?.NotificationConfigViewModel!;

            if (actualNViewModel == null || (!actualNViewModel.UseParentAppMsgSettings && string.IsNullOrWhiteSpace(actualNViewModel.ChannelId)))
            {
                return Ok(new { result = false });
            };

            string? usedTenantId = null;
            // For example, "channel$SLACK" becomes "SLACK". This name drives both the switch and
            // BuildSettingDictionary.
            var applicationName = actualNViewModel.ChannelId.Replace("channel$", "");

            try
            {
                if (!actualNViewModel.UseParentAppMsgSettings) // current is tenant settings;
                {
                    if (String.IsNullOrEmpty(actualNViewModel.ChannelId))
                    {
                        return Ok(new { result = false });
                    }

                    // Tenant-owned settings scope the temp store to the caller's own tenant id.
                    usedTenantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
                }
                else // currrent is group/none outsourced tenant settings
                {
                    var tenantIdPath = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$IdPath", StringComparison.OrdinalIgnoreCase))?.Value;
                    if (String.IsNullOrEmpty(tenantIdPath))
                    {
                        return Ok(new { result = false });
                    }
                    var currentTentantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
                    var tenantIds = tenantIdPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Reverse();
                    if (!String.IsNullOrEmpty(currentTentantId))
                    {
                        tenantIds = tenantIds.Where(p => p != currentTentantId);
                    }
                    // The lookup key follows the same pattern as the email path. For example,
                    // "server:channel$SLACK" may become "b:server:channel$SLACK" when ancestor b
                    // keeps its own settings.
                    var key = GetValidKey($"server:{actualNViewModel.ChannelId}", tenantIds, session, out usedTenantId);
                    if (key == null)
                    {
                        return Ok(new { result = false });
                    }

                    // The comparison is upper-case, so the channel name's case does not matter. An
                    // unmatched name leaves the posted fields in place, and BuildSettingDictionary
                    // then returns an empty dictionary for it.
                    switch (applicationName.ToUpper())
                    {
                        case "WECHAT4WORK":
                            actualViewModel.CorpId = configuration[key + ":CorpId"];
                            actualViewModel.Secret = configuration[key + ":Secret"];
                            actualViewModel.AgentId = configuration[key + ":AgentId"];
                            break;
                        case "DINGTALK":
                            actualViewModel.AppKey = configuration[key + ":AppKey"];
                            actualViewModel.AppSecret = configuration[key + ":AppSecret"];
                            actualViewModel.AgentId = configuration[key + ":AgentId"];
                            break;
                        case "SLACK":
                            actualViewModel.Slack_UserOAuthToken = configuration[key + ":Slack_UserOAuthToken"];
                            break;
                        case "MSTEAMS":
                            actualViewModel.MS_AppId = configuration[key + ":MS_AppId"];
                            actualViewModel.MS_TenantId = configuration[key + ":MS_TenantId"];
                            actualViewModel.MS_Username = configuration[key + ":MS_Username"];
                            actualViewModel.MS_Password = configuration[key + ":MS_Password"];
                            break;
                    }
                }


                // Turns whichever fields apply to this channel into the dictionary that the temp
                // store is created from.
                var settingDictionary = BuildSettingDictionary(applicationName, actualViewModel);

                // The channel is given a temp store seeded with the settings under test, so the
                // settings need not be saved first. The store is disposed once the send finishes
                // or throws.
                using (var tempDataStore = notificationChannelProviderFactory.CreateTempStore(usedTenantId, settingDictionary))
                {
                    var channel = notificationChannelProviderFactory.GetChannel(applicationName, null, tempDataStore);
                    using (IMessageBuilder messageBuilder = channel.GetMessageBuilder())
                    {
                        messageBuilder.SetSubject(appSetting.NotificationConfigViewModel.Subject);
                        // The current local time is appended to the content, so each test message
                        // body differs.
                        messageBuilder.SetBody(appSetting.NotificationConfigViewModel.Content + " " + DateTime.Now.ToString());
                        // The single recipient is the posted ContactAddress, marked as type
                        // "user".
                        messageBuilder.SetRecipients(new List<IMessageAddress>
                        {
                            new AppMessageRecipient(appSetting.ContactAddress, "user", "")
                        });

                        using (var message = messageBuilder.Build())
                        {
                            // The timed source cancels its token after 30 seconds, and the linked
                            // source passes that cancellation on to the send. All three
                            // disposables are released in reverse order when the using blocks end.
                            using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                using (var linkTokenSource = CancellationTokenSource.CreateLinkedTokenSource(tokenSource.Token))
                                {
                                    
                                    await channel.SendNotificationAsync(message, linkTokenSource.Token);

                                    return Ok(new { result = true, message = "SendTestAppMsgSuccess" });
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "send app message failed.");
                return Ok(new { result = false });
            }
        }

        /// <summary>
        /// Returns the contact list of an app-message channel, using the same settings resolution
        /// as the test endpoint. The {channel} route value is checked only for being non-empty, and
        /// the channel actually queried comes from the body's ChannelId.
        /// </summary>
        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpPost("/admin/api/notification/contacts/{channel}")]
        public async Task<ActionResult> GetApplicationMessageContacts(string channel,
                    [FromBody] NotificationViewModel nViewModel,
                    [FromServices] IConfiguration configuration,
                    [FromServices] GrapeCity.Enterprise.Storage.Facade.IStorageSession session,
                    [FromServices] INotificationChannelProviderFactory notificationChannelProviderFactory)
        {
            var actualNViewModel = nViewModel;
            NotificationConfigViewModel actualViewModel = nViewModel?.NotificationConfigViewModel!;


            if (actualNViewModel == null || (!actualNViewModel.UseParentAppMsgSettings && string.IsNullOrWhiteSpace(actualNViewModel.ChannelId)))
            {
                return Ok(new { result = false });
            };

            string? usedTenantId = null;
            // The "channel$" prefix is stripped the same way as in TestAppMessageSetting.
            var applicationName = actualNViewModel.ChannelId.Replace("channel$", "");

            // An empty route value is answered through Json instead of Ok, with the same false
            // body.
            if (String.IsNullOrEmpty(channel))
            {
                return Json(new { result = false });
            }


            if (!actualNViewModel.UseParentAppMsgSettings) // current is tenant settings;
            {
                if (String.IsNullOrEmpty(actualNViewModel.ChannelId))
                {
                    return Ok(new { result = false });
                }

                usedTenantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
            }
            else // currrent is group/none outsourced tenant settings
            {
                var tenantIdPath = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$IdPath", StringComparison.OrdinalIgnoreCase))?.Value;
                if (String.IsNullOrEmpty(tenantIdPath))
                {
                    return Ok(new { result = false });
                }
                var currentTentantId = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$id", StringComparison.OrdinalIgnoreCase))?.Value;
                var tenantIds = tenantIdPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Reverse();
                if (!String.IsNullOrEmpty(currentTentantId))
                {
                    tenantIds = tenantIds.Where(p => p != currentTentantId);
                }
                // Ancestors are searched nearest first, and the caller's own id is excluded as in
                // the other endpoints.
                var key = GetValidKey($"server:{actualNViewModel.ChannelId}", tenantIds, session, out usedTenantId);
                if (key == null)
                {
                    return Ok(new { result = false });
                }

                // These config keys match those of TestAppMessageSetting, so both endpoints
                // resolve inherited settings the same way.
                switch (applicationName.ToUpper())
                {
                    case "WECHAT4WORK":
                        actualViewModel.CorpId = configuration[key + ":CorpId"];
                        actualViewModel.Secret = configuration[key + ":Secret"];
                        actualViewModel.AgentId = configuration[key + ":AgentId"];
                        break;
                    case "DINGTALK":
                        actualViewModel.AppKey = configuration[key + ":AppKey"];
                        actualViewModel.AgentId = configuration[key + ":AgentId"];
                        actualViewModel.AppSecret = configuration[key + ":AppSecret"];
                        break;
                    case "SLACK":
                        actualViewModel.Slack_UserOAuthToken = configuration[key + ":Slack_UserOAuthToken"];
                        break;
                    case "MSTEAMS":
                        actualViewModel.MS_AppId = configuration[key + ":MS_AppId"];
                        actualViewModel.MS_TenantId = configuration[key + ":MS_TenantId"];
                        actualViewModel.MS_Username = configuration[key + ":MS_Username"];
                        actualViewModel.MS_Password = configuration[key + ":MS_Password"];
                        break;
                }
            }


            Dictionary<string, string> settingDictionary = BuildSettingDictionary(applicationName, actualViewModel);

            // The temp store is created before the try block, so a failure here is not caught by
            // it.
            var tempDataStore = notificationChannelProviderFactory.CreateTempStore(usedTenantId, settingDictionary);
            

            try
            {
                var notificationChannelProvider = notificationChannelProviderFactory.GetChannel(applicationName, null, tempDataStore);

                // The request's abort token cancels the lookup when the client disconnects. If
                // there is no HttpContext, default leaves it uncancellable.
                var contacts = await notificationChannelProvider.GetContactsAsync(HttpContext?.RequestAborted ?? default);

                // The Users list is passed through ContactUtils.AddIdWhenNameRepeat, and the
                // returned list replaces it before the contacts are serialized.
                contacts.Users = ContactUtils.AddIdWhenNameRepeat(contacts.Users.ToList());
                return Json(new { result = true, data = contacts });
            }
            catch (Exception ex)
            {
                // This endpoint returns the exception message to the caller and does not log it,
                // unlike the two test endpoints.
                return Json(new { result = false, message = ex.Message });
            }

        }

        /// <summary>
        /// Loads every plugin settings entry and keeps those whose "PluginKey:SettingsGroupKey" is
        /// a case-insensitive prefix of key. It walks tenantIds in order, and the first tenant
        /// whose entry has UseParentSettings explicitly false wins. For example, with key
        /// "server:smtp" and an entry (server, smtp, tenant "b", false), it returns "b:server:smtp"
        /// with tenantId "b". Entries with UseParentSettings null or true are skipped, so the
        /// search moves to the next ancestor. With no match or no ids, it returns key unchanged and
        /// tenantId stays null.
        /// </summary>
        private static string? GetValidKey(string? key,IEnumerable<string> tenantIds,GrapeCity.Enterprise.Storage.Facade.IStorageSession session, out string? tenantId)
        {
            tenantId = null;
            if (!tenantIds.IsNullOrEmpty())
            {
                // The projection is materialized once with ToArray, so the per-tenant searches
                // below run in memory and not against the session.
                var envelopes = session.Query<Server.Storage.PluginSettingsGroupEntry>().Select(p => new { p.Value.PluginKey, p.Value.SettingsGroupKey, p.Value.TenantId, p.Value.UseParentSettings }).ToArray();
                // This is a prefix match, not an equality check, so a group key counts when key
                // starts with it.
                var same = envelopes.Where(p => key!.ToLower().StartsWith($"{p.PluginKey}:{p.SettingsGroupKey}".ToLower()));
                foreach (var id in tenantIds)
                {
                    // Only the first entry recorded for each tenant is examined. A later entry for
                    // the same tenant is never reached.
                    var setting = same.FirstOrDefault(p => p.TenantId == id);
                    if (setting != null)
                    {
                        if (setting.UseParentSettings != null)
                        {
                            if (!setting.UseParentSettings.Value)
                            {
                                tenantId = id;
                                return id + ":" + key;
                            }
                        }
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// Maps the application name to the config fields its channel needs. The dictionary keys
        /// match the configuration key suffixes read in the endpoints. Values may be null if they
        /// were never posted or configured. Any other application name yields an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> BuildSettingDictionary(string applicationName, NotificationConfigViewModel actualViewModel)
        {
            Dictionary<string, string> settingDictionary = new Dictionary<string, string>();

            switch (applicationName.ToUpper())
            {
                case "WECHAT4WORK":
                    settingDictionary = new Dictionary<string, string>
                {
                    { "CorpId", actualViewModel.CorpId },
                    { "Secret", actualViewModel.Secret },
                    { "AgentId", actualViewModel.AgentId }
                };
                    break;
                case "DINGTALK":
                    settingDictionary = new Dictionary<string, string>
                {
                    { "AppKey", actualViewModel.AppKey },
                    { "AppSecret", actualViewModel.AppSecret },
                    { "AgentId", actualViewModel.AgentId }
                };
                    break;
                case "SLACK":
                    settingDictionary = new Dictionary<string, string>
                {
                    { "Slack_UserOAuthToken", actualViewModel.Slack_UserOAuthToken }
                };
                    break;
                case "MSTEAMS":
                    settingDictionary = new Dictionary<string, string>
                {
                    { "MS_AppId", actualViewModel.MS_AppId },
                    { "MS_TenantId", actualViewModel.MS_TenantId },
                    { "MS_Username", actualViewModel.MS_Username },
                    { "MS_Password", actualViewModel.MS_Password },
                };
                    break;
                default:
                    break;
            }

            return settingDictionary;
        }
        #endregion
    }
}
