/*
 * Builds email senders from configuration. GetTheValidKey picks the configuration key for the
 * given auth token. The protocol setting under that key chooses SMTP or Google API, with "smtp"
 * when the setting is empty. All other settings are read by an options factory that the chosen
 * sender calls on each send. For Google API, the factory also builds OAuth flow metadata over a
 * configuration data store whose user id comes from the key. An empty key or an unknown protocol
 * throws instead of returning null.
 */
using System;
using System.Security.Claims;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using MimeKit;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net.Mail;

namespace Grapecity.Enterprise.Server.Services.Messages.EmailService
{
    [Obsolete("use EmailNotificationChannelProvider instead")]
    internal class DefaultEmailSenderProvider : IMessageSenderProvider
    {
        /// <summary>
        /// Joined with ":" into configuration paths, so the portal address is read from
        /// "portal:portal:portalUri".
        /// </summary>
        private static readonly string PortalSettingPluginKey = "portal";
        private static readonly string PortalSettingGroupKey = "portal";
        private static readonly string PortalSettingPortalUri = "portalUri";

        /// <summary>
        /// Passed to GetTheValidKey. A resolved key beginning with "server:" is treated as having
        /// no user in the Google API path.
        /// </summary>
        private static readonly string EmailSettingPluginKey = "server";
        private static readonly string EmailSettingGroupKey = "smtp";
        
        /// <summary>
        /// Each setting name below is appended to the resolved key with ":", for example key +
        /// ":ServerPort".
        /// </summary>
        private static readonly string EmailSettingProtocol = "mailProtocol";
        private static readonly string EmailSettingSenderName = "senderName";
        private static readonly string EmailSettingSenderEmail = "senderEmail";
        private static readonly string EmailSettingServerAddress = "ServerAddress";
        private static readonly string EmailSettingServerPort = "ServerPort";
        private static readonly string EmailSettingEnableSsl = "EnableSsl";
        private static readonly string EmailSettingLogin = "Login";
        private static readonly string EmailSettingPassword = "Password";
        private static readonly string EmailSettingGoogleClientId = "googleClientId";
        private static readonly string EmailSettingGoogleClientSecret = "googleClientSecret";
        
        private readonly IConfigurationService _configuration;
        private readonly IServiceProvider _provider;

        public DefaultEmailSenderProvider(IConfigurationService configuration, IServiceProvider provider)
        {
            _configuration = configuration;
            _provider = provider;
        }

        public IMessageSender? CreateEmailSender(string? authToken)
        {
            
            // A null or empty result means no usable email settings and ends in the generic
            // exception at the bottom of this method.
            var configKey = _configuration.GetTheValidKey(EmailSettingPluginKey, EmailSettingGroupKey, authToken);

            if (!string.IsNullOrEmpty(configKey))
            {
                var protocol = _configuration[configKey + ":" + EmailSettingProtocol];
                if (string.IsNullOrEmpty(protocol))
                {
                    // An empty protocol falls back to SMTP, so a key with only SMTP settings still
                    // works.
                    protocol = "smtp";
                }

                if (TryParseType(protocol, out var type))
                {
                    
                    // The lambda captures configKey and type and reads the settings again each
                    // time it runs. Senders call it per send, so configuration values are not
                    // cached in the sender.
                    Func<EmailSenderOptions> optionsFactory = () =>
                    {
                        EmailSenderOptions options = new()
                        {
                            PortalUrl = _configuration[$"{PortalSettingPluginKey}:{PortalSettingGroupKey}:{PortalSettingPortalUri}"],
                            SenderName = _configuration[$"{configKey}:{EmailSettingSenderName}"],
                            SenderEmail = _configuration[$"{configKey}:{EmailSettingSenderEmail}"],
                        };
                        
                        if (type == EmailSenderType.GoogleAPI)
                        {
                            // A key starting with "server:" gives a null user id. Otherwise the id
                            // is the text before the first colon, so a key "x:smtp" gives "x".
                            string? userId = configKey.StartsWith(EmailSettingPluginKey + ":", StringComparison.OrdinalIgnoreCase)
                                ? null
                                : configKey.Substring(0, configKey.IndexOf(':'));
                            var clientId = _configuration[$"{configKey}:{EmailSettingGoogleClientId}"];
                            var clientSecret = _configuration[$"{configKey}:{EmailSettingGoogleClientSecret}"];
                            var dataStore = _provider.GetRequiredService<IDataStoreProvider>().CreateDataStore(DataStoreType.Configuration, userId);
                            options.FlowMetaData = _provider.GetRequiredService<IFlowMetaDataProvider>().CreateFlowMetaData(clientId, clientSecret, null, dataStore);
                        }
                        else
                        {
                            // Values stay raw strings here; SMTPEmailSender parses and validates
                            // port and SSL flag when it sends.
                            options.ServerAddress = _configuration[$"{configKey}:{EmailSettingServerAddress}"];
                            options.ServerPort = _configuration[$"{configKey}:{EmailSettingServerPort}"];
                            options.EnableSsl = _configuration[$"{configKey}:{EmailSettingEnableSsl}"];
                            options.Login = _configuration[$"{configKey}:{EmailSettingLogin}"];
                            options.Password = _configuration[$"{configKey}:{EmailSettingPassword}"];
                        }

                        return options;
                    };

                    return CreateEmailSender(type, optionsFactory);
                }

                // Reached when the protocol text names no EmailSenderType member, for example
                // "imap".
                throw new NotSupportedException("Unsupported email protocol type: " + protocol);
            }

            throw new Exception("No valid email settings detected.");
        }

        public IMessageSender? CreateMessageSender(MessageTypes msgType, object extraArg)
        {
            if (msgType != MessageTypes.EMAIL)
            {
                throw new NotSupportedException($"Not supported message type '{msgType}' detected when create EMAIL sender.");
            }

            // A non-string or empty token returns null instead of throwing, so callers must handle
            // a null sender.
            if (!(extraArg is string authToken) || string.IsNullOrEmpty(authToken))
            {
                return null;
            }

            return CreateEmailSender(authToken);
        }

        private IMessageSender CreateEmailSender(EmailSenderType type, Func<EmailSenderOptions> optionsFactory)
        {
            switch (type)
            {
                case EmailSenderType.SMTP:
                    return new SMTPEmailSender(_provider.GetRequiredService<ILogger<SMTPEmailSender>>(), optionsFactory);

                case EmailSenderType.GoogleAPI:
                    return new GMailSender(_provider.GetRequiredService<ILogger<GMailSender>>(), optionsFactory);

                // Any EmailSenderType value other than SMTP and GoogleAPI has no sender and
                // throws.
                default:
                    throw new NotSupportedException($"cannot support type: {type}");
            }
        }

        private bool TryParseType(string protocol, out EmailSenderType type)
        {
            // Type defaults to SMTP when parsing fails. Parsing ignores case, so "googleapi"
            // matches GoogleAPI. Enum.TryParse also accepts numeric text such as "7", and
            // IsDefined rejects numbers that match no member.
            type = EmailSenderType.SMTP;
            if (Enum.TryParse(protocol, true, out EmailSenderType parsedType) && Enum.IsDefined(typeof(EmailSenderType), parsedType))
            {
                type = parsedType;
                return true;
            }

            return false;
        }
    }
}
