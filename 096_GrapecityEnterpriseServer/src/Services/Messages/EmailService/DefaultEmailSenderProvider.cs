/*
 * Defines the option set used by both email senders, and the SMTP sender. SMTPEmailSender calls
 * its options factory once per send and builds a new SmtpClient from the string settings, parsing
 * and checking the port and SSL flag. It fills in a missing sender address or display name, sends,
 * and disposes the client. The IMessage entry points accept only Model.EmailMessage and convert it
 * with ToMailMessage first. Configuration problems and System.Net.Mail failures surface as
 * MessageSendingException; other exceptions propagate unchanged.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Web;
using Google.Apis.Gmail.v1;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Grapecity.Enterprise.Server.Services.Message;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.Messages.EmailService
{
    /// <summary>
    /// provide settings for sending email using GmailSender or SmtpSender
    /// </summary>
    public class EmailSenderOptions
    {
        /// <summary>
        /// optional. include google clientId, clientSecret, credential and dataStore. If provided, will use gmail sender to send email
        /// </summary>
        public FlowMetaData? FlowMetaData { get; set; }
        /// <summary>
        /// optional. server address. If provided, will use smtp sender to send email
        /// </summary>
        public string? ServerAddress { get; set; }
        /// <summary>
        /// optional. server port. If provided, will use smtp sender to send email
        /// </summary>
        public string? ServerPort { get; set; }
        /// <summary>
        /// optional. If provided, will use smtp sender to send email
        /// </summary>
        public string? EnableSsl { get; set; }
        /// <summary>
        /// optional. If provided, will use smtp sender to send email
        /// </summary>
        public string? Login { get; set; }
        /// <summary>
        /// optional. If provided, will use smtp sender to send email
        /// </summary>
        public string? Password { get; set; }
        /// <summary>
        /// Send from whom
        /// </summary>
        public string? SenderEmail { get; set; }
        /// <summary>
        /// optional. The display name of whom send email
        /// </summary>
        public string? SenderName { get; set; }

        /// <summary>
        /// used when create userCredential.
        /// </summary>
        public string? PortalUrl { get; set; }
    }
    
    /// <summary>
    /// Sends MailMessage objects over SMTP, with settings supplied by the options factory on every
    /// send.
    /// </summary>
    public class SMTPEmailSender : IMessageSender
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Invoked once per send; options are never stored between sends.
        /// </summary>
        private readonly Func<EmailSenderOptions> _optionsFactory;

        public SMTPEmailSender(ILogger<SMTPEmailSender> logger, Func<EmailSenderOptions> optionsFactory)
        {
            _logger = logger;
            _optionsFactory = optionsFactory;
        }

        private static SmtpClient CreateSmtpClient(ILogger logger, EmailSenderOptions options)
        {
            // Any missing value only logs a warning. The checks below enforce just address, port
            // and SSL flag, while an empty login simply means no credentials are set.
            if (string.IsNullOrEmpty(options.ServerAddress) //
               || string.IsNullOrEmpty(options.ServerPort) //
               || string.IsNullOrEmpty(options.EnableSsl) //
               || string.IsNullOrEmpty(options.Login) //
               || string.IsNullOrEmpty(options.Password)) //
            {
                logger.LogWarning("Some SMTP settings are not configured.");
            }

            logger.LogDebug("Configuring SMTP client...");

            string? serverAddress = options.ServerAddress;

            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new MessageSendingException("SMTP server address is not configured.");
            }

            string? serverPort = options.ServerPort;

            if (string.IsNullOrEmpty(serverPort))
            {
                throw new MessageSendingException("SMTP server port is not configured.");
            }

            // int.TryParse accepts values such as "-1". Those are rejected by the SmtpClient
            // constructor below and rewrapped with the same message.
            if (!int.TryParse(serverPort, out int intServerPort))
            {
                throw new MessageSendingException("Invalid SMTP port provided in configuration.");
            }

            string? emailSslSetting = options.EnableSsl;

            if (string.IsNullOrEmpty(emailSslSetting))
            {
                throw new MessageSendingException("EnableSSL setting is not provided.");
            }

            // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
            // whitespace; "1" or "yes" is rejected.
            if (!bool.TryParse(emailSslSetting, out var enableSsl))
            {
                throw new MessageSendingException("Invalid EnableSsl value is provided in configuration, use \"true\" or \"false\".");
            }

            SmtpClient client;

            try
            {
                client = new SmtpClient(serverAddress, intServerPort);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new MessageSendingException("Invalid SMTP port provided in configuration.", ex);
            }

            string smtpLogin = options.Login;
            string smtpPassword = options.Password;

            // Credentials are attached only when a login is set; the password is used as given,
            // even if empty.
            if (!string.IsNullOrEmpty(smtpLogin))
            {
                client.Credentials = new System.Net.NetworkCredential(smtpLogin, smtpPassword);
            }

            client.EnableSsl = enableSsl;

            logger.LogDebug($"SMTP client configuration finished, using {client.Host}:{client.Port}, ssl: {client.EnableSsl}.");
            return client;
        }

        /// <summary>
        /// Changes the passed message in place. A From with both address and display name is left
        /// untouched. Otherwise the address is kept, or taken from SenderEmail when missing, and
        /// the name becomes SenderName when one is configured. Example: From with an address but no
        /// name, and SenderName "Ops", becomes that address named "Ops".
        /// </summary>
        private static MailMessage ConfigureMessage(MailMessage message, EmailSenderOptions options)
        {
            if (message.From == null || string.IsNullOrEmpty(message.From.Address) || string.IsNullOrEmpty(message.From.DisplayName))
            {
                string? senderEmail = message.From == null || string.IsNullOrEmpty(message.From.Address) ? options.SenderEmail : message.From.Address;

                if (string.IsNullOrEmpty(senderEmail))
                {
                    throw new MessageSendingException("Sender email is not provided.");
                }

                string? senderName = options.SenderName;

                // With no configured SenderName the address is rebuilt without a display name, so
                // a later send takes this branch again.
                message.From = string.IsNullOrEmpty(senderName) ? new MailAddress(senderEmail) : new MailAddress(senderEmail, senderName);
            }

            return message;
        }

        public void SendEmail(MailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            try
            {
                var options = _optionsFactory();
                // A new client is created and disposed for each message; no connection is reused
                // between sends.
                using (SmtpClient client = CreateSmtpClient(_logger, options))
                {
                    client.Send(ConfigureMessage(message, options));
                }
            }
            catch (Exception ex)
            {
                // Refine exceptions
                if (ex is InvalidOperationException || ex is SmtpException || ex is SmtpFailedRecipientsException)
                {
                    throw new MessageSendingException($"An error occurred when sending email. {ex.Message}", ex);
                }

                // Everything else, including MessageSendingException from the configuration
                // checks, is rethrown with its original stack.
                throw;
            }
        }
        
        public async Task SendEmailAsync(MailMessage message, CancellationToken cancellationToken = default)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            try
            {
                var options = _optionsFactory();
                using (SmtpClient client = CreateSmtpClient(_logger, options))
                {
                    // Cancellation produces an OperationCanceledException, which is not in the
                    // refined list and so propagates unchanged.
                    await client.SendMailAsync(ConfigureMessage(message, options), cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // Refine exceptions
                if (ex is InvalidOperationException || ex is SmtpException || ex is SmtpFailedRecipientsException)
                {
                    throw new MessageSendingException($"An error occurred when sending email. {ex.Message}", ex);
                }

                throw;
            }
        }

        public void SendMessage(IMessage message)
        {
            if (message is Model.EmailMessage emailMessage)
            {
                // ToMailMessage does the conversion, so this sender only sees System.Net.Mail
                // types.
                MailMessage mailMessage = emailMessage.ToMailMessage();
                SendEmail(mailMessage);
            }
            else
            {
                throw new Exception("Invalid message type detect when sending email using SMTP message provider.");
            }
        }

        /// <summary>
        /// Not async: a wrong message type throws directly to the caller instead of returning a
        /// faulted task.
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
