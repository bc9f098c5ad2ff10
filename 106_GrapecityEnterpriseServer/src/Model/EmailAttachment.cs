/*
 * Adapts System.Net.Mail.Attachment to IMessageAttachment and forwards the name, size, stream and
 * media type from the wrapped attachment on every read.
 */
using Grapecity.Enterprise.Server.Services.Message;
using System.IO;
using System.Net.Mail;

namespace Grapecity.Enterprise.Server.Model
{
    public class EmailAttachment : IMessageAttachment
    {
        private readonly Attachment _attachment;

        protected EmailAttachment()
        { }

        public EmailAttachment(Attachment attachment)
        {
            _attachment = attachment;
        }

        public string Name
        {
            get
            {
                return _attachment.Name;
            }
        }

        public long Size
        {
            get
            {
                // Comes from the Content-Disposition size parameter, not from the stream length;
                // it reads -1 when that parameter is unset.
                return _attachment.ContentDisposition.Size;
            }
        }

        public Stream Content
        {
            get
            {
                // Hands out the attachment's own stream, not a copy, so disposing it also affects
                // the wrapped Attachment.
                return _attachment.ContentStream;
            }
        }

        public string ContentType
        {
            get
            {
                return _attachment.ContentType.MediaType;
            }
        }
    }
}
