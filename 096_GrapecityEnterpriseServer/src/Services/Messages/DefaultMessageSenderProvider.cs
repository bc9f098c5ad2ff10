/*
 * Chooses the sender implementation for a message type. EMAIL goes to DefaultEmailSenderProvider
 * with the argument treated as an auth token string. APP goes to DefaultAppMessageSenderProvider
 * with the argument passed on unchanged, and any other type throws NotSupportedException. A new
 * inner provider is built on every call, sharing this instance's configuration service and service
 * provider.
 */
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.Messages.AppMessages;
using Grapecity.Enterprise.Server.Services.Messages.EmailService;

namespace Grapecity.Enterprise.Server.Services.Messages
{
    public class DefaultMessageSenderProvider : IMessageSenderProvider
    {
        private readonly IConfigurationService _configService;
        private readonly IServiceProvider _serviceProvider;

        public DefaultMessageSenderProvider(IConfigurationService configService, IServiceProvider serviceProvider)
        {
            _configService = configService;
            _serviceProvider = serviceProvider;
        }

        public IMessageSender CreateMessageSender(MessageTypes msgType, object arg)
        {
            switch (msgType)
            {
                case MessageTypes.EMAIL:
                    return CreateEmailSender(arg);

                case MessageTypes.APP:
                    return CreateAppMessageSender(arg);

                default:
                    throw new NotSupportedException($"Do not support sending messages of type '{msgType}'.");
            }
        }

        private IMessageSender? CreateEmailSender(object arg)
        {
            DefaultEmailSenderProvider provider = new DefaultEmailSenderProvider(_configService, _serviceProvider);
            // Calls the string overload directly, so a non-string argument arrives as null instead
            // of producing the null sender that CreateMessageSender returns for it.
            return provider.CreateEmailSender(arg as string);
        }

        private IMessageSender? CreateAppMessageSender(object arg)
        {
            DefaultAppMessageSenderProvider senderProvider = new DefaultAppMessageSenderProvider(_configService);
            // The argument object is forwarded unchanged, so it must expose AppName and AuthToken
            // properties.
            return senderProvider.CreateAppMessageSender(arg);
        }
    }
}
