/*
 * Sends email through the Gmail API using an OAuth user credential. Each send calls the options
 * factory. AuthorizationCodeWebApp then loads the stored credential for the flow's user, using a
 * redirect URI under the portal URL. A GmailService built on that credential takes the message
 * once sender and reply-to are filled in. The MIME bytes are encoded as URL-safe base64 and sent
 * as the authenticated account ("me"). Missing settings, a missing credential and send failures
 * are reported as MessageSendingException.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Web;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Grapecity.Enterprise.Server.Services.Message;
using Microsoft.Extensions.Logging;
using MimeKit;

namespace Grapecity.Enterprise.Server.Services.Messages.EmailService
{
    public class GMailSender : IMessageSender
    {
        private readonly ILogger<GMailSender> _logger;
        private readonly Func<EmailSenderOptions> _optionsFactory;

        public GMailSender(ILogger<GMailSender> logger, Func<EmailSenderOptions> optionsFactory)
        {
            _logger = logger;
            _optionsFactory = optionsFactory;
        }

        /// <summary>
        /// Only reads the stored credential; it never sends the user through an authorization
        /// prompt, so an account without a stored token fails here.
        /// </summary>
        private async Task<UserCredential?> GetCredential(EmailSenderOptions options)
        {
            if (string.IsNullOrEmpty(options.PortalUrl))
            {
                throw new MessageSendingException("cannot found Portal Uri in configuration");
            }
            
            // The relative path resolves against the portal URL's last segment: "base/portal/"
            // gives "base/portal/google/auth/callback", while "base/portal" gives
            // "base/google/auth/callback". A relative PortalUrl makes the Uri constructor throw.
            string redirectUri = new Uri(new Uri(options.PortalUrl, UriKind.Absolute), "google/auth/callback").ToString();
            
            if (options.FlowMetaData == null)
            {
                throw new MessageSendingException("FlowMetaData is not provided in EmailSenderOptions");
            }

            FlowMetaData flowMetaData = options.FlowMetaData;

            if (flowMetaData.Flow == null)
            {
                throw new MessageSendingException("Flow is not provided in FlowMetaData");
            }
            
            if (flowMetaData.Flow.DataStore == null)
            {
                throw new MessageSendingException("DataStore is not provided in Flow");
            }

            // The callback URI and portal URL matter only if authorization is needed; here only
            // the stored-token result is used.
            var authCodeWebApp = new AuthorizationCodeWebApp(flowMetaData.Flow, redirectUri, options.PortalUrl);

            AuthorizationCodeWebApp.AuthResult result;
            try
            {
                // Looks up the stored token for flowMetaData.UserId in the flow's data store. The
                // caller's cancellation token does not reach this lookup.
                result = await authCodeWebApp.AuthorizeAsync(flowMetaData.UserId, CancellationToken.None);
            }
            catch (Exception ex)
            {
                throw new MessageSendingException($"An error occurred when get credential. {ex.Message}", ex);
            }

            // When no usable token is stored, AuthorizeAsync returns a redirect to the
            // authorization page instead of a credential, which ends here.
            if (result.Credential == null)
            {
                throw new MessageSendingException("cannot found Credential in DataStore or Credential is invalid");
            }
            
            _logger.LogDebug($"Google apis client configuration finished, " +
                $"token type: {result.Credential.Token.TokenType}.");
            return result.Credential;
        }

        public void SendEmail(MailMessage message)
        {
            // Blocks until the async send finishes; failures arrive wrapped in an
            // AggregateException.
            SendEmailAsync(message).Wait();
        }

        public async Task SendEmailAsync(MailMessage message, CancellationToken cancellationToken = default)
        {
            var options = _optionsFactory();
            UserCredential? userCredential = await GetCredential(options);
            GmailService gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = userCredential,
                ApplicationName = "GMailSender",
            });
            // Credential errors are thrown before this block and are not wrapped again. Errors
            // inside it, including sender checks and cancellation, become MessageSendingException.
            try
            {
                ConfigureMessage(message, options);
                // The stream's bytes become the message's Raw field after URL-safe encoding.
                using (var stream = MailMessageExtensions.RawMessage(message))
                {
                    var emailContent = new Google.Apis.Gmail.v1.Data.Message
                    {
                        Raw = Encode(stream.ToArray())
                    };
                    await SendGmailMessageAsync(gmailService, emailContent, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                throw new MessageSendingException($"An error occurred when sending email. {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Converts standard base64 to the unpadded URL-safe form: bytes 0xFB 0xFF give "+/8=",
        /// which becomes "-_8".
        /// </summary>
        private static string Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes)
                .Replace('+', '-')
                .Replace('/', '_')
                .Replace("=", "");
        }

        private Task SendGmailMessageAsync(GmailService service, Google.Apis.Gmail.v1.Data.Message emailContent, CancellationToken cancellationToken)
        {
            // "me" stands for the account whose credential the GmailService carries.
            return service.Users.Messages.Send(emailContent, "me").ExecuteAsync(cancellationToken);
        }
        
        /// <summary>
        /// Fills From the same way as the SMTP sender, then adds a Reply-To.
        /// </summary>
        private MailMessage ConfigureMessage(MailMessage message, EmailSenderOptions options)
        {
            if (message.From == null || string.IsNullOrEmpty(message.From.Address) || string.IsNullOrEmpty(message.From.DisplayName))
            {
                string? senderEmail = message.From == null || string.IsNullOrEmpty(message.From.Address) ? options.SenderEmail : message.From.Address;

                if (string.IsNullOrEmpty(senderEmail))
                {
                    throw new MessageSendingException("Sender email is not provided.");
                }

                string? senderName = options.SenderName;

                message.From = string.IsNullOrEmpty(senderName) ? new MailAddress(senderEmail) : new MailAddress(senderEmail, senderName);
            }

            // An empty Reply-To list is filled with the final From, so replies go to the sender
            // address.
            if (message.ReplyToList.Count == 0)
            {
                message.ReplyToList.Add(message.From);
            }

            return message;
        }

        public void SendMessage(IMessage message)
        {
            if (message is Model.EmailMessage emailMessage)
            {
                MailMessage mailMessage = emailMessage.ToMailMessage();
                SendEmail(mailMessage);
            }
            else
            {
                throw new Exception("Invalid message type detect when sending email using SMTP message provider.");
            }
        }

        /// <summary>
        /// Not async: a wrong message type throws directly instead of returning a faulted task.
        /// </summary>
        public Task SendMessageAsync(IMessage message, CancellationToken cancellationToken = default)
        {
            if (message is Model.EmailMessage emailMessage)
            {
                MailMessage mailMessage = emailMessage.ToMailMessage();
                return SendEmailAsync(mailMessage, cancellationToken);
            }
            else
            {
                throw new Exception("Invalid message type detect when sending email using SMTP message provider.");
            }
        }
    }
}
