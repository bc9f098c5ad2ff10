using System.IO;
using System.Net.Mail;
using MimeKit;

namespace Grapecity.Enterprise.Server.Services.Messages.EmailService
{
    /// <summary>
    /// The RFC 822 form of a <see cref="MailMessage"/>, as Gmail's users.messages.send takes it
    /// (base64url-encoded "raw"). Converted through MimeKit. Written for the build from the caller in
    /// GmailSender.
    /// </summary>
    public static class MailMessageExtensions
    {
        /// <summary>The whole message, headers and body, in a stream positioned at 0 (the caller disposes it).</summary>
        public static MemoryStream RawMessage(this MailMessage message)
        {
            var stream = new MemoryStream();
            using (var mime = MimeMessage.CreateFromMailMessage(message))
            {
                mime.WriteTo(stream);
            }
            stream.Position = 0;
            return stream;
        }
    }
}
