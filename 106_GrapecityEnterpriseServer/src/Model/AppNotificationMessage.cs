/*
 * Immutable in-app notification implementing IMessage, with a subject, a body, an optional link
 * URL and recipients. It has no sender and no attachments. Recipients is exposed as
 * IMessageAddress values through GetRecipients. Dispose walks the attachment list to release
 * content streams.
 */
using Grapecity.Enterprise.Server.Services.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Model
{
    public class AppNotificationMessage : IMessage, IDisposable
    {
        private readonly string _subject;
        private readonly string _body;
        private readonly string _url; //added for notification
        private readonly IEnumerable<AppMessageRecipient> _recipients;

        protected AppNotificationMessage()
        { }

        /// <summary>
        /// Chains to the protected constructor, which does nothing; url defaults to null.
        /// </summary>
        public AppNotificationMessage(string subject, string body, IEnumerable<AppMessageRecipient> recipients, string url = null) : this()
        {
            this._subject = subject;
            this._body = body;
            this._url = url;

            // A null recipients argument leaves the field null, and GetRecipients turns that into
            // an empty sequence.
            if (recipients != null)
            {
                _recipients = recipients;
            }
        }

        public string Subject
        {
            get
            {
                return _subject;
            }
        }

        public string Body
        {
            get
            {
                return _body;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        /// <summary>
        /// Always null: notifications carry no sender address.
        /// </summary>
        public IMessageAddress Sender
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<IMessageAddress> Recipients
        {
            get
            {
                return GetRecipients();
            }
        }

        /// <summary>
        /// Returns a fresh empty sequence on every read.
        /// </summary>
        public IEnumerable<IMessageAttachment> Attachments
        {
            get
            {
                return Enumerable.Empty<IMessageAttachment>();
            }
        }

        private IEnumerable<IMessageAddress> GetRecipients()
        {
            if (_recipients != null)
            {
                // The cast is deferred, so the query runs again each time Recipients is enumerated
                // and reflects the caller's collection at that moment.
                return _recipients.Select(r => (IMessageAddress)r);
            }

            return Enumerable.Empty<IMessageAddress>();
        }

        /// <summary>
        /// Disposes the Content stream of each attachment and skips null streams; Attachments is
        /// read again for the count check and for the loop.
        /// </summary>
        public void Dispose()
        {
            if (Attachments != null && Attachments.Count() > 0)
            {
                foreach (var item in Attachments)
                {
                    if (item.Content != null)
                        item.Content.Dispose();
                }
            }
        }
    }
}
