using Grapecity.Enterprise.Server.Services.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace Grapecity.Enterprise.Server.Model
{
    /// <summary>
    /// Email message wrapping a System.Net.Mail message without copying it; the senders take the
    /// same MailMessage back through ToMailMessage.
    /// </summary>
    public class EmailMessage : IMessage, IDisposable
    {
        private readonly MailMessage _mailMessage;

        protected EmailMessage()
        { }

        public EmailMessage(MailMessage mailMessage)
        {
            _mailMessage = mailMessage;
        }

        public string Subject
        {
            get
            {
                return _mailMessage.Subject;
            }
        }

        public string Body
        {
            get
            {
                return _mailMessage.Body;
            }
        }

        /// <summary>
        /// Null when the message has no From address.
        /// </summary>
        public IMessageAddress Sender
        {
            get
            {
                return _mailMessage.From == null ? null : new EmailAddress(_mailMessage.From);
            }
        }

        public IEnumerable<IMessageAddress> Recipients
        {
            get
            {
                return _mailMessage.To.Select(a => (IMessageAddress)new EmailAddress(a));
            }
        }

        public IEnumerable<IMessageAttachment> Attachments
        {
            get
            {
                return _mailMessage.Attachments.Select(a => (IMessageAttachment)new EmailAttachment(a));
            }
        }

        public MailMessage ToMailMessage()
        {
            return _mailMessage;
        }

        /// <summary>
        /// Disposes the wrapped MailMessage with its attachments.
        /// </summary>
        public void Dispose()
        {
            _mailMessage?.Dispose();
        }
    }
}
