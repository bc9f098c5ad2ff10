/*
 * Supplies the app-style and email notification channel providers and the two setting stores they
 * read from. Where a provider needs settings, it reads the factory-level CurrentSettingStore after
 * calling CheckSettingStore with its Name and StoreName. An app provider counts as enabled only
 * when its Enabled setting parses as true and every non-inheritable app setting has a value. Its
 * builder collects subject, body, recipients and a stamped URL into an AppNotificationMessage. The
 * email provider chooses an SMTP or Google API sender from the mailProtocol setting on each send
 * and gives that sender a delegate that reads the remaining settings.
 * DefaultNotificationChannelSettingStore resolves keys through the configuration service with
 * server and tenant prefixes, while TempNotificationChannelSettingStore answers from a fixed
 * dictionary and, when disposed, clears CurrentSettingStore if it is still the current store.
 */
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.Messages.EmailService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Net.Mail;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json.Linq;
using IdentityModel.Client;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// <see cref="INotificationChannelProviderFactory"/>的默认实现。
    /// </summary>
    internal partial class DefaultNotificationChannelProviderFactory : INotificationChannelProviderFactory
    {
        private partial class WeChat4WorkNotificationChannelProvider : BaseAppNotificationChannelProvider
        {
            /// <summary>
            /// Groups the fixed endpoint addresses, the three setting keys CorpId, Secret and
            /// AgentId, and the JSON field names for the enclosing provider. FieldName and
            /// FieldUserName hold the same text, and so do DepartmentListEndpoint and
            /// DepartmentInfoEndpoint.
            /// </summary>
            public static class WeChat4WorkAuthenticationDefaults
            {

                /// <summary>
                /// 目标 Url。
                /// </summary>
                public const string AuthorizationEndpoint = "https://open.work.weixin.qq.com/wwopen/sso/qrConnect";

                /// <summary>
                /// 获取 AccessToken 的 URL 路径。
                /// </summary>
                public const string TokenEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/gettoken";

                /// <summary>
                /// 获用户信息。
                /// </summary>
                public const string UserInformationEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/getuserinfo";

                /// <summary>
                /// 获用户详情。
                /// </summary>
                public const string UserProfileEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/get";

                /// <summary>
                /// SSO授权端点。
                /// </summary>
                public const string SSOAuthorizationEndpoint = "https://open.weixin.qq.com/connect/oauth2/authorize";

                /// <summary>
                /// 获取部门成员列表。
                /// </summary>
                public const string UserListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/list";


                /// <summary>
                /// 获取部门列表。
                /// </summary>
                public const string DepartmentListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/department/list";

                /// <summary>
                /// 获取标签列表。
                /// </summary>
                public const string TagsListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/tag/list";


                /// <summary>
                /// 获取标签成员列表。
                /// </summary>
                public const string TagUsersEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/tag/get";

                /// <summary>
                ///  发送消息
                /// </summary>
                public const string SendMessageEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/message/send";

                /// <summary>
                ///  成员授权的应用
                /// </summary>
                public const string AgentEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/agent/get";

                /// <summary>
                ///  成员部门信息
                /// </summary>
                public const string DepartmentInfoEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/department/list";


                /// <summary>
                ///  配置项字段
                /// </summary>
                public const string SettingItemCorpId = "CorpId";

                /// <summary>
                /// Key names for the secret and agent id settings, which sit alongside
                /// SettingItemCorpId.
                /// </summary>
                public const string SettingItemSecret = "Secret";

                public const string SettingItemAgentId = "AgentId";

                /// <summary>
                /// 字段
                /// </summary>
                public const string FieldId = "id";
                public const string FieldName = "name";
                public const string FieldParentId = "parentid";
                public const string FieldOrder = "order";

                public const string FieldErrCode = "errcode";

                public const string FieldErrMsg = "errmsg";

                public const string FieldAccessToken = "access_token";

                public const string FieldExpiresIn = "expires_in";

                public const string FieldUserId = "userid";

                /// <summary>
                /// Differs from FieldUserId only in letter case, so the two are not interchangeable
                /// wherever keys are matched exactly.
                /// </summary>
                public const string FieldUserId2 = "UserId";

                public const string FieldUserName = "name";

                public const string FieldEmail = "email";

                public const string FieldMobile = "mobile";

                public const string FieldAvatar = "avatar";

                public const string FieldStatus = "status";

                public const string FieldUserList = "userlist";

                public const string FieldDepartment = "department";

                public const string FieldIsLeaderInDept = "is_leader_in_dept";

                public const string FieldTagList = "taglist";

                public const string FieldTagId = "tagid";

                public const string FieldTagName = "tagname";

                public const string FieldAllowUserInfos = "allow_userinfos";

                public const string FieldAllowPartys = "allow_partys";

                public const string FieldAllowTags = "allow_tags";
            }
        }

        /// <summary>
        /// Common base for app-type channels. It supplies Enabled, the store name, the message
        /// builder and the two shared settings. A subclass supplies Name, its own settings, contact
        /// lookup and sending. StoreName is "channel$" plus Name, so a subclass's Name decides
        /// where its settings are read from.
        /// </summary>
        private abstract class BaseAppNotificationChannelProvider : INotificationChannelProvider
        {
            /// <summary>
            /// Key of the boolean setting that, when true, makes SetUrl route non-anonymous links
            /// through the portal's SSO path.
            /// </summary>
            private const string AppSupportIdentityServerIntegration = "ISIntegration";

            /// <summary>
            /// Key of the on/off switch that Enabled checks first; a missing or non-boolean value
            /// counts as off.
            /// </summary>
            private const string AppEnabled = "Enabled";
            public abstract string Name { get; }
            // 必须生成一个不超过50个字符长度的SettingStore.Name。
            public string StoreName => "channel$" + Name;
            /// <summary>
            /// Returns true only when the Enabled setting parses as true and every app setting with
            /// Restriction None has a non-empty value. Settings that allow inheritance may be
            /// blank. For example, with Enabled set to "true" and a required CorpId left empty, the
            /// result is false. Only GetAppSettings is scanned, so the two shared settings from
            /// GetSettings are never part of this completeness check.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    CheckSettingStore(Name, StoreName, CurrentSettingStore);
                    var openApp = bool.TryParse(CurrentSettingStore.GetSetting(BaseAppNotificationChannelProvider.AppEnabled), out var openAppValue) && openAppValue;
                    // All() returns true on an empty sequence, so a subclass with no required
                    // settings is enabled by the switch alone.
                    return openApp && GetAppSettings().Where(p => p.Restriction == ChannelConfigurationRestriction.None).All(p => !string.IsNullOrEmpty(CurrentSettingStore.GetSetting(p.Name)));
                }
            }

            /// <summary>
            /// Every app provider reports the same AppChannel.Instance as its channel type.
            /// </summary>
            public ChannelType ChannelType => AppChannel.Instance;

            public abstract Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default(CancellationToken));

            public abstract Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default(CancellationToken));

            /// <summary>
            /// The builder keeps the store object that is current at this call, so a later change
            /// of CurrentSettingStore does not affect the URLs it builds.
            /// </summary>
            public IMessageBuilder GetMessageBuilder()
            {
                CheckSettingStore(Name, StoreName, CurrentSettingStore);
                return new AppMessageBuilder(CurrentSettingStore, this);
            }
            protected abstract IReadOnlyList<NotificationChannelSetting> GetAppSettings();
            /// <summary>
            /// Puts Enabled and ISIntegration first, followed by the subclass settings, and builds
            /// a new list on each call.
            /// </summary>
            public IReadOnlyList<NotificationChannelSetting> GetSettings() => new[]{
                    new NotificationChannelSetting(BaseAppNotificationChannelProvider.AppEnabled,BaseAppNotificationChannelProvider.AppEnabled,string.Empty,ChannelConfigurationValueType.Boolean,ChannelConfigurationRestriction.None),
                    new NotificationChannelSetting(BaseAppNotificationChannelProvider.AppSupportIdentityServerIntegration,BaseAppNotificationChannelProvider.AppSupportIdentityServerIntegration,string.Empty,ChannelConfigurationValueType.Boolean,ChannelConfigurationRestriction.None)
            }.Concat(GetAppSettings()).ToList();

            /// <summary>
            /// Collects subject, body, recipients and URL for an AppNotificationMessage.
            /// Attachments, linked resources, the HTML flag and reply-to all throw
            /// NotSupportedException. Custom properties are accepted and dropped, and Dispose has
            /// nothing to release because no resource is held.
            /// </summary>
            private class AppMessageBuilder : IMessageBuilder, IDisposable
            {
                private string _body;
                private string _subject;
                private string _url;

                private readonly INotificationChannelSettingStore _settingStore;
                private readonly BaseAppNotificationChannelProvider _provider;
                /// <summary>
                /// Grows on each SetRecipients call: repeated calls append rather than replace.
                /// </summary>
                private List<AppMessageRecipient> _recipients = new List<AppMessageRecipient>();

                public AppMessageBuilder(INotificationChannelSettingStore store, BaseAppNotificationChannelProvider provider)
                {
                    _settingStore = store;
                    _provider = provider;
                }
                /// <summary>
                /// Fields that were never set reach the message as null, and the recipient list is
                /// passed as the builder's own list instance.
                /// </summary>
                public IMessage Build()
                {
                    return new AppNotificationMessage(_subject, _body, _recipients, _url);
                }

                public void Dispose()
                {

                }

                public IMessageBuilder SetAttachment(Stream contentStream, string name = null, string mediaType = null)
                {
                    throw new NotSupportedException();
                }

                public IMessageBuilder SetBody(string body)
                {
                    _body = body;
                    return this;
                }

                public IMessageBuilder SetBodyWithLinkedResources(string body, IEnumerable<(Stream ContentStream, string Name)> linkedResources)
                {
                    throw new NotSupportedException();
                }

                public IMessageBuilder SetCustomProperty(string name, params object[] values)
                {
                    return this;
                }

                public IMessageBuilder SetIsBodyHtml(bool isBodyHtml)
                {
                    throw new NotSupportedException();
                }

                public IMessageBuilder SetRecipients(IEnumerable<IMessageAddress> recipients)
                {
                    // Each address is copied into an AppMessageRecipient with its address, type
                    // and display name. A null sequence makes Select throw ArgumentNullException.
                    _recipients.AddRange(recipients.Select(r => new AppMessageRecipient(r.Address, r.AddressType, r.DisplayName)));
                    return this;
                }

                public IMessageBuilder SetReplyTo(string replyTo)
                {
                    throw new NotSupportedException();
                }

                public IMessageBuilder SetSubject(string subject)
                {
                    _subject = subject;
                    return this;
                }

                /// <summary>
                /// Stamps the URL with a refreshTime query value and, for non-anonymous links when
                /// ISIntegration is on, nests it inside the portal's SSO route. For example, a link
                /// ending in "/report?id=5" becomes ".../report?id=5&amp;refreshTime=T", and one
                /// ending in "/report/" becomes ".../report?refreshTime=T", where T is the current
                /// local time in ticks.
                /// </summary>
                public IMessageBuilder SetUrl(string url, bool allowAnonymous, Uri portalUri)
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        // Uri needs an absolute address, so a relative or malformed url throws
                        // UriFormatException here.
                        var uri = new Uri(url);
                        if (!string.IsNullOrEmpty(uri.Query))
                        {
                            // 有查询参数
                            url = $"{url}&refreshTime={DateTime.UtcNow.ToLocalTime().Ticks}";
                        }
                        else
                        {
                            // 没有查询参数
                            url = $"{url.TrimEnd('/')}?refreshTime={DateTime.UtcNow.ToLocalTime().Ticks}";
                        }

                        // This branch needs a non-null portalUri. With portal root P and provider
                        // Name "Abc", the result is "P/abc/sso?redirectUri=" followed by the
                        // URL-encoded stamped link, so refreshTime travels inside the encoded
                        // value. A missing or non-boolean ISIntegration setting leaves the link
                        // unwrapped.
                        if (!allowAnonymous && bool.TryParse(_settingStore.GetSetting(BaseAppNotificationChannelProvider.AppSupportIdentityServerIntegration), out var isOpen) && isOpen)
                        {
                            //外网访问
                            //http://Portal的外网的域名[:10000]/{appName}/sso?redirectUri={url}
                            url = $"{portalUri.ToString().TrimEnd('/')}/{_provider.Name.ToLower()}/sso?redirectUri={HttpUtility.UrlEncode(url)}";
                        }
                    }
                    // A null or empty url skips both steps and is stored as given.
                    _url = url;

                    return this;
                }
            }
        }

        /// <summary>
        /// Holds one setting store reference in a public, mutable field.
        /// </summary>
        private class SettingStoreHolder
        {
            public INotificationChannelSettingStore SettingStore;
        }

        /// <summary>
        /// Reads channel settings from IConfigurationService under the "server:&lt;storeName&gt;"
        /// prefix, and adds a tenant segment for keys that the service treats as tenant-scoped.
        /// </summary>
        private class DefaultNotificationChannelSettingStore : INotificationChannelSettingStore
        {
            private readonly IConfigurationService _configurationService;
            private readonly string _prefix;

            private readonly string _tenantId;
            /// <summary>
            /// The tenant id is the first ':'-separated segment of ValidKey, unless that segment is
            /// exactly "server". For example, a ValidKey of "t1:server:smtp" gives tenant "t1",
            /// while "server:smtp" leaves the tenant null, so reads stay untenanted.
            /// </summary>
            public DefaultNotificationChannelSettingStore(string storeName, IConfigurationService configurationService, IEnumerable<Claim> userClaims)
            {
                _configurationService = configurationService;
                _storeName = storeName;
                _prefix = "server:" + storeName;
                ValidKey = _configurationService.GetTheValidKey("server", storeName, null, userClaims);
                var index = ValidKey.Split(':').FirstOrDefault();
                if (!"server".Equals(index))
                {
                    _tenantId = index;
                }
            }

            public string ValidKey { get; }

            private readonly string _storeName;
            public string StoreName => _storeName;


            /// <summary>
            /// Keys that contain ':' are taken as already full, and all others get the store
            /// prefix. With store "smtp" and tenant "t1", "Login" becomes "server:smtp:Login" and,
            /// if that key is tenant-scoped, is read as "t1:server:smtp:Login". A full key such as
            /// "portal:portal:portalUri" skips the prefix. Null or empty keys throw
            /// ArgumentNullException.
            /// </summary>
            public string GetSetting(string key)
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException(nameof(key));
                }
                var fullKey = key.Contains(':') ? key : (_prefix + ":" + key);

                // Only tenant-scoped keys get the tenant prefix, and without a tenant id even
                // those are read by their plain full key.
                if (_configurationService.IsTenantConfiguration(fullKey))
                {
                    //以tenantId开头的
                    return _configurationService[string.IsNullOrEmpty(_tenantId) ? fullKey : $"{_tenantId}:{fullKey}"];
                }
                return _configurationService[fullKey];

            }
        }

        /// <summary>
        /// Internal: <see cref="INotificationChannelProvider"/>的Email实现。
        /// </summary>
        private class EmailNotificationChannelProvider : INotificationChannelProvider
        {
            #region Email相关设定与默认设定

            /// <summary>
            /// portal的插件
            /// </summary>
            private const string PortalSettingPluginKey = "portal";

            /// <summary>
            /// portal的组设置
            /// </summary>
            private const string PortalSettingGroupKey = "portal";

            /// <summary>
            /// portal的设置key
            /// </summary>
            private const string PortalSettingPortalUri = "portalUri";

            /// <summary>
            /// email的插件
            /// </summary>
            private const string EmailSettingPluginKey = "server";

            /// <summary>
            /// email的组设置
            /// </summary>
            private const string EmailSettingGroupKey = "smtp";
            /// <summary>
            /// Setting names relative to the store; DefaultNotificationChannelSettingStore prefixes
            /// them, so ServerPort is read as "server:smtp:ServerPort".
            /// </summary>
            private const string EmailSettingProtocol = "mailProtocol";
            private const string EmailSettingSenderName = "senderName";
            private const string EmailSettingSenderEmail = "senderEmail";
            private const string EmailSettingServerAddress = "ServerAddress";
            private const string EmailSettingServerPort = "ServerPort";
            private const string EmailSettingEnableSsl = "EnableSsl";
            private const string EmailSettingLogin = "Login";
            private const string EmailSettingPassword = "Password";

            // google related
            private const string EmailSettingGoogleClientId = "googleClientId";
            private const string EmailSettingGoogleClientSecret = "googleClientSecret";

            /// <summary>
            /// Used to resolve loggers and the Google data-store and flow providers at send time
            /// rather than at construction.
            /// </summary>
            private readonly IServiceProvider _serviceProvider;

            /// <summary>
            /// Only mailProtocol and senderEmail use Restriction None; the rest allow inheritance,
            /// and Password is typed EncryptedString. GetSettings returns this same instance on
            /// every call.
            /// </summary>
            private readonly List<NotificationChannelSetting> _defaultEmailSettings = new List<NotificationChannelSetting> {
                            new NotificationChannelSetting (EmailSettingProtocol,EmailSettingProtocol,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.None),
                            new NotificationChannelSetting (EmailSettingSenderName,EmailSettingSenderName,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingSenderEmail,EmailSettingSenderEmail,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.None),
                            new NotificationChannelSetting (EmailSettingServerAddress,EmailSettingServerAddress,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingServerPort,EmailSettingServerPort,string.Empty,ChannelConfigurationValueType.Int32,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingEnableSsl,EmailSettingEnableSsl,string.Empty,ChannelConfigurationValueType.Boolean,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingLogin,EmailSettingLogin,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingPassword,EmailSettingPassword,string.Empty,ChannelConfigurationValueType.EncryptedString,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingGoogleClientId,EmailSettingGoogleClientId,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.AllowInheritance),
                            new NotificationChannelSetting (EmailSettingGoogleClientSecret,EmailSettingGoogleClientSecret,string.Empty,ChannelConfigurationValueType.String,ChannelConfigurationRestriction.AllowInheritance)
                    };
            #endregion

            /// <summary>
            /// 构造函数。
            /// </summary>
            public EmailNotificationChannelProvider(IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
            }

            /// <inheritdoc/>
            public string Name => "Email";

            /// <inheritdoc/>
            public string StoreName => EmailSettingGroupKey;

            /// <inheritdoc/>
            public bool Enabled => true;

            /// <inheritdoc/>
            public ChannelType ChannelType => EmailChannel.Instance;

            /// <inheritdoc/>
            public Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default)
            {
                // There is no contact source here, so all three lists are empty rather than null.
                return Task.FromResult(new ChannelContacts
                {
                    Organizations = new List<ContactOrganization>(),
                    Roles = new List<ContactRole>(),
                    Users = new List<ContactUser>()
                });
            }

            /// <inheritdoc/>
            public IMessageBuilder GetMessageBuilder()
            {
                // Returns a fresh builder on each call, independent of the setting store. The
                // builder owns a MailMessage, so the caller must dispose it.
                return new EmailMessageBuilder();
            }

            /// <inheritdoc/>
            public IReadOnlyList<NotificationChannelSetting> GetSettings()
            {
                return _defaultEmailSettings;
            }

            /// <inheritdoc/>
            public async Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default)
            {
                if (message is null)
                {
                    throw new ArgumentNullException(nameof(message));
                }
                // Settings are resolved and a sender is created on every send, so changed settings
                // apply to the next message.
                CheckSettingStore(Name, StoreName, CurrentSettingStore);

                var sender = CreateEmailSender(CurrentSettingStore);

                await sender.SendMessageAsync(message);
            }

            /// <summary>
            /// Chooses the sender from mailProtocol. An empty value falls back to "smtp", which
            /// parses case-insensitively to EmailSenderType.SMTP. An unrecognized value such as
            /// "pop3" throws NotSupportedException.
            /// </summary>
            private IMessageSender CreateEmailSender(INotificationChannelSettingStore store)
            {
                var settingProtocol = store.GetSetting(EmailSettingProtocol);
                if (string.IsNullOrEmpty(settingProtocol))
                {
                    settingProtocol = EmailSettingGroupKey;
                }
                if (TryParseType(settingProtocol, out EmailSenderType type))
                {
                    // The delegate captures the store and the parsed type, and reads the settings
                    // each time the sender invokes it, not when the sender is constructed.
                    Func<EmailSenderOptions> optionsFactory = () =>
                {
                    // The portal key contains ':', so DefaultNotificationChannelSettingStore reads
                    // it as a full key without the smtp prefix.
                    var result = new EmailSenderOptions
                    {
                        PortalUrl = store.GetSetting($"{PortalSettingPluginKey}:{PortalSettingGroupKey}:{PortalSettingPortalUri}"),
                        SenderName = store.GetSetting(EmailSettingSenderName),
                        SenderEmail = store.GetSetting(EmailSettingSenderEmail)
                    };

                    if (type == EmailSenderType.GoogleAPI)
                    {
                        // A ValidKey starting with "server:" means no tenant and gives null.
                        // Otherwise the key is the text before the first ':', for example "t1"
                        // from "t1:server:smtp".
                        var storeKey = store.ValidKey.StartsWith("server:", StringComparison.OrdinalIgnoreCase) ? null : store.ValidKey.Substring(0, store.ValidKey.IndexOf(':'));
                        var googleSettingClientId = store.GetSetting(EmailSettingGoogleClientId);
                        var googleSettingClientSecret = store.GetSetting(EmailSettingGoogleClientSecret);

                        var service = _serviceProvider.GetRequiredService<IDataStoreProvider>();
                        var dataStore = service.CreateDataStore(GoogleApis.DataStoreType.Configuration, storeKey, true);
                        result.FlowMetaData = _serviceProvider.GetRequiredService<IFlowMetaDataProvider>()
                                                .CreateFlowMetaData(googleSettingClientId, googleSettingClientSecret, null, dataStore, false);
                    }
                    else
                    {
                        // The port and the SSL flag are handed over as the raw strings from the
                        // store, so any parsing happens in the sender.
                        result.ServerAddress = store.GetSetting(EmailSettingServerAddress);
                        result.ServerPort = store.GetSetting(EmailSettingServerPort);
                        result.EnableSsl = store.GetSetting(EmailSettingEnableSsl);
                        result.Login = store.GetSetting(EmailSettingLogin);
                        result.Password = store.GetSetting(EmailSettingPassword);
                    }

                    return result;
                };

                    return CreateEmailSender(type, optionsFactory);
                }
                throw new NotSupportedException("Unsupported email protocol type: " + settingProtocol);
            }

            /// <summary>
            /// Parses case-insensitively and also requires a defined member, so a numeric string
            /// such as "99" that matches no member fails. On failure, type is left as SMTP, but the
            /// caller throws instead of using it.
            /// </summary>
            private bool TryParseType(string protocol, out EmailSenderType type)
            {
                type = EmailSenderType.SMTP;
                if (Enum.TryParse<EmailSenderType>(protocol, true, out EmailSenderType result)
                    && Enum.IsDefined(typeof(EmailSenderType), result))
                {
                    type = result;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// SMTP and GoogleAPI each get their own logger and the same options delegate. Any
            /// other member falls through to NotSupportedException.
            /// </summary>
            private IMessageSender CreateEmailSender(EmailSenderType type, Func<EmailSenderOptions> optionsFactory)
            {
                switch (type)
                {
                    case EmailSenderType.SMTP:
                        return new SMTPEmailSender(
                            _serviceProvider.GetRequiredService<ILogger<SMTPEmailSender>>(),
                            optionsFactory);
                    case EmailSenderType.GoogleAPI:
                        var sender = new GMailSender(
                            _serviceProvider.GetRequiredService<ILogger<GMailSender>>(),
                            optionsFactory);

                        return sender;
                    default:
                        break;
                }
                throw new NotSupportedException($"cannot support type: {type}");
            }

            /// <summary>
            /// Fills a MailMessage step by step, and call order matters. SetBody reads IsBodyHtml
            /// at the moment it runs, so SetIsBodyHtml(true) must come first for the body to become
            /// an HTML view. Build hands the builder's own MailMessage to EmailMessage, and Dispose
            /// disposes that same MailMessage.
            /// </summary>
            private class EmailMessageBuilder : IMessageBuilder, IDisposable
            {
                private readonly MailMessage _mailMessage;

                public EmailMessageBuilder()
                {
                    _mailMessage = new MailMessage();
                }

                public IMessage Build()
                {
                    CheckDisposed();
                    return new EmailMessage(_mailMessage);
                }

                /// <summary>
                /// The stream is wrapped here, not read, so it has to stay readable until the
                /// message is sent.
                /// </summary>
                public IMessageBuilder SetAttachment(Stream contentStream, string name = null, string mediaType = null)
                {
                    CheckDisposed();
                    _mailMessage.Attachments.Add(new Attachment(contentStream, name, mediaType));

                    return this;
                }

                /// <summary>
                /// In HTML mode, the body is wrapped in a document, its inline base64 images become
                /// linked resources, and it is added as an alternate view while Body is cleared.
                /// Calling this again adds another view. Otherwise, the text goes into Body
                /// unchanged.
                /// </summary>
                public IMessageBuilder SetBody(string body)
                {
                    CheckDisposed();
                    if (_mailMessage.IsBodyHtml)
                    {
                        body = WrapHTML(body);
                        _mailMessage.AlternateViews.Add(ContentToAlternateView(body));
                        _mailMessage.Body = null;
                    }
                    else
                    {
                        _mailMessage.Body = body;
                    }
                    return this;
                }

                /// <summary>
                /// Forces HTML and skips WrapHTML. Inline base64 images still get numbered content
                /// IDs. Each supplied resource gets its Name as content ID, so the body refers to
                /// it as "cid:" plus that name.
                /// </summary>
                public IMessageBuilder SetBodyWithLinkedResources(string body, IEnumerable<(Stream ContentStream, string Name)> linkedResources)
                {
                    CheckDisposed();
                    _mailMessage.IsBodyHtml = true;
                    _mailMessage.Body = null;
                    var alternateView = ContentToAlternateView(body);

                    if (linkedResources != null && linkedResources.Any())
                    {
                        foreach (var item in linkedResources)
                        {
                            alternateView.LinkedResources.Add(new LinkedResource(item.ContentStream) { ContentId = item.Name });
                        }
                    }
                    _mailMessage.AlternateViews.Add(alternateView);
                    return this;
                }

                /// <summary>
                /// Accepted and ignored; email messages carry no custom properties.
                /// </summary>
                public IMessageBuilder SetCustomProperty(string name, params object[] values)
                {
                    CheckDisposed();
                    return this;
                }

                public IMessageBuilder SetIsBodyHtml(bool isBodyHtml)
                {
                    CheckDisposed();
                    _mailMessage.IsBodyHtml = isBodyHtml;
                    return this;
                }

                /// <summary>
                /// Null or empty input adds nothing. Each address becomes a MailAddress, which
                /// throws FormatException for a malformed address.
                /// </summary>
                public IMessageBuilder SetRecipients(IEnumerable<IMessageAddress> recipients)
                {
                    CheckDisposed();
                    if (recipients != null && recipients.Any())
                    {
                        foreach (var item in recipients)
                        {
                            _mailMessage.To.Add(new MailAddress(item.Address, item.DisplayName));
                        }
                    }
                    return this;
                }

                /// <summary>
                /// MailAddressCollection.Add accepts a comma-separated list, so one string may add
                /// several reply-to addresses; null or empty input is ignored.
                /// </summary>
                public IMessageBuilder SetReplyTo(string replyTo)
                {
                    CheckDisposed();
                    if (!string.IsNullOrEmpty(replyTo))
                    {
                        _mailMessage.ReplyToList.Add(replyTo);
                    }
                    return this;
                }

                /// <summary>
                /// A null or empty subject leaves any earlier subject in place.
                /// </summary>
                public IMessageBuilder SetSubject(string subject)
                {
                    CheckDisposed();
                    if (!string.IsNullOrEmpty(subject))
                    {
                        _mailMessage.Subject = subject;
                    }
                    return this;
                }

                public IMessageBuilder SetUrl(string url, bool allowAnonymous, Uri portalUri)
                {
                    throw new NotSupportedException();
                }
                #region IDisposable Support
                private bool disposedValue = false;

                /// <summary>
                /// After the first call, the flag turns later calls into no-ops, and only the
                /// disposing path releases the MailMessage.
                /// </summary>
                protected virtual void Dispose(bool disposing)
                {
                    if (!disposedValue)
                    {
                        if (disposing)
                        {
                            _mailMessage?.Dispose();
                        }

                        disposedValue = true;
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }
                /// <summary>
                /// Every builder method except SetUrl calls this first, so any use after Dispose
                /// throws ObjectDisposedException.
                /// </summary>
                private void CheckDisposed()
                {
                    if (disposedValue)
                    {
                        throw new ObjectDisposedException(nameof(EmailMessageBuilder));
                    }
                }
                #endregion

                /// <summary>
                /// _imgRegex captures everything between "&lt;img" and the first "&gt;", minus a
                /// trailing "/". _imgContentBase64Regex takes the text after "base64," up to the
                /// next double quote, so only double-quoted src values are recognized.
                /// </summary>
                private static readonly Regex _imgRegex = new Regex(@"<img(?<value>.*?)/?>", RegexOptions.Compiled);
                private static readonly Regex _imgContentTypeRegex = new Regex(@"data:(?<type>.*?);base64,", RegexOptions.Compiled);
                private static readonly Regex _imgContentBase64Regex = new Regex(@"base64,(?<base64>.*?)""", RegexOptions.Compiled);

                private static string WrapHTML(string body)
                {
                    return $"<!DOCTYPE HTML><html><body>{body}</body></html>";
                }

                /// <summary>
                /// Rewrites each data-URI image to a content-ID reference and returns an HTML view
                /// with the decoded images attached. For an img tag whose value is `
                /// src="data:image/png;base64,D"`, the value becomes ` src="cid:1"`, and a
                /// LinkedResource with ID "1" and type image/png carries the decoded D.
                /// </summary>
                private static AlternateView ContentToAlternateView(string content)
                {
                    int currentNum = 0;
                    List<LinkedResource> list = new List<LinkedResource>();

                    foreach (Match match in _imgRegex.Matches(content))
                    {
                        // The counter advances for every img tag, with or without a data URI, so
                        // IDs can skip numbers: a data image that follows an external image gets
                        // "2".
                        currentNum++;
                        var value = match.Groups["value"].Value;
                        // The type is the text between "data:" and ";base64,", for example
                        // "image/png" from "data:image/png;base64,....". Tags without a data URI
                        // yield empty groups and are left unchanged.
                        var contentType = _imgContentTypeRegex.Match(value).Groups["type"].Value;
                        var content64bit = _imgContentBase64Regex.Match(value).Groups["base64"].Value;
                        if (!string.IsNullOrEmpty(contentType) && !string.IsNullOrEmpty(content64bit))
                        {
                            var newContent = $" src=\"cid:{currentNum.ToString()}\"";
                            // string.Replace swaps every occurrence, so identical img attributes
                            // all point at the first ID assigned.
                            content = content.Replace(value, newContent);
                            LinkedResource lr = new LinkedResource(Base64ToImageStream(content64bit), new ContentType(contentType))
                            {
                                ContentId = currentNum.ToString(),
                            };
                            list.Add(lr);
                        }
                    }
                    // A null encoding lets AlternateView choose its default, and the media type is
                    // text/html.
                    var view = AlternateView.CreateAlternateViewFromString(content, null, MediaTypeNames.Text.Html);
                    foreach (var item in list)
                    {
                        view.LinkedResources.Add(item);
                    }
                    return view;
                }

                private static Stream Base64ToImageStream(string base64String)
                {
                    // Invalid base64 throws FormatException, which propagates out of SetBody or
                    // SetBodyWithLinkedResources.
                    byte[] Data = Convert.FromBase64String(base64String);

                    MemoryStream stream = new MemoryStream(Data, 0, Data.Length);
                    return stream;
                }
            }

        }

        /// <summary>
        /// Answers settings from a fixed dictionary and looks keys up exactly as given, without
        /// server or tenant prefixes; missing keys return null. The ReadOnlyDictionary wraps the
        /// passed map rather than copying it, so later changes to that map stay visible.
        /// </summary>
        private class TempNotificationChannelSettingStore : ITempNotificationChannelSettingStore
        {
            private readonly ReadOnlyDictionary<string, string> _map;

            private bool _disposed;

            public TempNotificationChannelSettingStore(string validKey, Dictionary<string, string> map)
            {
                ValidKey = validKey;
                _map = new ReadOnlyDictionary<string, string>(map);
            }

            public string ValidKey { get; }

            /// <summary>
            /// Clears CurrentSettingStore only while it still points at this store, so disposing a
            /// store that has already been replaced leaves its successor in place. Repeated calls
            /// do nothing.
            /// </summary>
            public void Dispose()
            {
                if (!_disposed)
                {
                    _disposed = true;
                    if (CurrentSettingStore == this)
                    {
                        CurrentSettingStore = null;
                    }
                }
            }

            public string GetSetting(string key)
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException(nameof(key));
                }
                // The lookup uses the comparer of the dictionary that was passed to the
                // constructor.
                if (!_map.TryGetValue(key, out string value))
                {
                    return null;
                }
                return value;
            }
        }
    }
}
