/*
 * Sends a MailMessage by one of two transports, chosen by an email settings record kept in the
 * database: SMTP or the Gmail API. Each send first loads that record through GetEmailSetting, then
 * ReviseMailMessage fills in the sender and reply-to from it. The SMTP path builds a credentialed
 * SmtpClient from the same record. The Gmail path gets an OAuth credential from a token data store
 * resolved from a new scope, serializes the message, base64url-encodes it and posts it as the
 * authorized account.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Web;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Google.Apis.Util.Store;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class EmailSenderService : IEmailSender
    {
        // You may get the consent for your ClientId by following google doc:
        // https://developers.google.com/identity/protocols/oauth2/web-server#httprest_3
        // When you get the consent via redirecting to the above website and authenticating successfully,
        // you should get an 'authorization code', exchange it to the 'refresh token' as described in
        // https://developers.google.com/identity/protocols/oauth2/web-server#exchange-authorization-code

        private readonly IServiceProvider _serviceProvider;
        private readonly IConfiguration _config;

        public EmailSenderService(
            IServiceProvider serviceProvider,
            IConfiguration config)
        {
            _serviceProvider = serviceProvider;
            _config = config;
        }

        #region utilities

        /// <summary>
        /// Reads the global row (null TenantId) keyed by plugin "EmailSetting" and group
        /// "SMTPSettings" in a short-lived scope. It returns null when the row or its text is
        /// missing, and otherwise the deserialized JSON. The same record also holds the sender type
        /// and the Google client id and secret.
        /// </summary>
        private EmailSettingSMTPSettings GetEmailSetting()
        {
            using var scope = _serviceProvider.CreateScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<ISDbContext>();
            var emailSettingStr = dbContext.TenantSettings
                .FirstOrDefault(ts => ts.TenantId == null && ts.PluginKey == "EmailSetting" && ts.SettingsGroupKey == "SMTPSettings");
            return emailSettingStr?.SettingsText is null ? null : JsonConvert.DeserializeObject<EmailSettingSMTPSettings>(emailSettingStr.SettingsText);
        }

        private SmtpClient CreateSmtpClient(EmailSettingSMTPSettings emailSetting)
        {
            // Host, port, user name, password and SSL flag all come from the stored setting; the
            // caller disposes the client through its using.
            var smtp = new SmtpClient(emailSetting.ServerAddress, emailSetting.ServerPort)
            {
                Credentials = new NetworkCredential(emailSetting.UserName, emailSetting.Password),
                EnableSsl = emailSetting.EnableSSL,
            };

            return smtp;
        }

        private MailMessage ReviseMailMessage(MailMessage msg, string senderAddress, string senderName)
        {
            // Sender fields already on the message win; the stored address and name only fill ones
            // that are null or blank. For example, a From of a@x with no display name keeps a@x
            // and takes the stored name.
            var addr = msg.From == null || string.IsNullOrWhiteSpace(msg.From.Address) ? senderAddress : msg.From.Address;
            var name = msg.From == null || string.IsNullOrWhiteSpace(msg.From.DisplayName) ? senderName : msg.From.DisplayName;
            msg.From = string.IsNullOrWhiteSpace(addr) ? new MailAddress(addr) : new MailAddress(addr, name);
            // Replies go to the resolved sender unless the caller already set reply-to addresses.
            if (msg.ReplyToList.Count == 0)
            {
                msg.ReplyToList.Add(msg.From);
            }
            return msg;
        }

        private async Task<UserCredential> GetGmailUserCredentialAsync(IDataStore dataStore, string clientId, string clientSecret)
        {
            var initializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = clientId,
                    ClientSecret = clientSecret
                },
                Scopes = new string[] { GmailService.Scope.GmailSend },
                DataStore = dataStore
            };
            var codeFlow = new GoogleAuthorizationCodeFlow(initializer);
            // AuthorizeAsync looks up a token stored under the fixed user id in the flow's data
            // store. When there is no usable token, the result has no credential but an
            // authorization URL, which the exception below passes on.
            var codeReceiver = new AuthorizationCodeWebApp(codeFlow, "", string.Empty);
            var result = await codeReceiver.AuthorizeAsync("google_apis_user_account", default);
            if (result.Credential is null)
            {
                throw new Exception($"Get google user credential failed, please refer to '{result.RedirectUri}'.");
            }

            return result.Credential;
        }

        private async Task<GmailService> CreateGmailServiceAsync(IDataStore dataStore, string clientId, string clientSecret)
        {
            var user = await GetGmailUserCredentialAsync(dataStore, clientId, clientSecret);
            var initializer = new BaseClientService.Initializer
            {
                HttpClientInitializer = user,
                ApplicationName = "GMailSender",
            };

            return new GmailService(initializer);
        }

        /// <summary>
        /// The Gmail raw field takes base64url: '+' and '/' become '-' and '_' and '=' padding is
        /// dropped, so an encoded "ab+/cA==" becomes "ab-_cA".
        /// </summary>
        private string Encode(byte[] bytes) => Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').Replace("=", "");

        #endregion

        public async Task SendEmailAsync(MailMessage msg)
        {
            // The setting is read from the database on every send, so a changed record applies to
            // the next message.
            var emailSetting = GetEmailSetting();
            var mailMsg = ReviseMailMessage(msg, emailSetting.SenderEmail, emailSetting.SenderName);

            // send mail via traditional method
            if (emailSetting.EmailSenderType == EmailSenderType.SMTP)
            {
                // The SMTP path returns here; everything below is the Gmail path.
                using var smtp = CreateSmtpClient(emailSetting);
                await smtp.SendMailAsync(mailMsg);
                return;
            }

            // read this doc before sending email https://developers.google.com/gmail/api/guides/sending
            // use gmail api to send email
            using var scope = _serviceProvider.CreateScope();
            // This store must already hold a token for the fixed user id used in
            // GetGmailUserCredentialAsync, or credential lookup throws.
            var dataStore = scope.ServiceProvider.GetRequiredService<IDataStore>();

            var gmail = await CreateGmailServiceAsync(dataStore, emailSetting.GoogleClientId, emailSetting.GoogleClientSecret);

            // create and set a basic message
            // refer to https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxcmail/19546ba5-77d1-4ce2-8f41-2d4e59000430
            // and https://www.w3.org/Protocols/rfc822/#z10 for details
            using var stream = mailMsg.RawMessage();
            var message = new Message
            {
                Raw = Encode(stream.ToArray()),
            };

            // "me" names the mailbox of the authorized account, so the message is sent from that
            // account.
            var request = gmail.Users.Messages.Send(message, "me");
            await request.ExecuteAsync();
        }
    }
}
