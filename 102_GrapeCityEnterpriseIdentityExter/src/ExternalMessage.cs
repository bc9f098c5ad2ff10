/*
 * Data types for sending a message through an external provider and reporting the outcome.
 * ExternalMessage carries a subject, content, an optional URL and a MessageRecipients. The
 * recipients are given as user, organization and role lists plus an all-users flag. Both types are
 * set once through their constructors and exposed read-only; their protected parameterless
 * constructors leave every field at its default. SendMessageResponse is a plain mutable result
 * with a success flag, an error code and error text.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public class ExternalMessage
    {
        private readonly string _subject;
        private readonly string _content;
        private readonly MessageRecipients _recipients;
        private readonly string _url;

        protected ExternalMessage()
        { }

        public ExternalMessage(string subject, string content, MessageRecipients recipients, string url = null)
        {
            _subject = subject;
            _content = content;
            _recipients = recipients;
            _url = url;
        }

        public string Subject { get { return _subject; } }

        public MessageRecipients Recipients { get { return _recipients; } }

        public string Content { get { return _content; } }

        public string Url { get { return _url; } }
    }

    public class MessageRecipients
    {
        private readonly IEnumerable<string> _users;
        private readonly IEnumerable<string> _organizations;
        private readonly IEnumerable<string> _roles;
        private readonly bool _allUsers;

        protected MessageRecipients()
        { }

        public MessageRecipients(IEnumerable<string> users, IEnumerable<string> organizations = null, IEnumerable<string> roles = null, bool allUsers = false)
        {
            _users = users;
            _organizations = organizations;
            _roles = roles;
            _allUsers = allUsers;
        }

        /// <summary>
        /// A list that is null, because its argument was omitted or the protected constructor was
        /// used, reads back as an empty sequence, so callers can enumerate it without a null check.
        /// </summary>
        public IEnumerable<string> Users { get { return _users ?? Enumerable.Empty<string>(); } }

        public IEnumerable<string> Organizations { get { return _organizations ?? Enumerable.Empty<string>(); } }

        public IEnumerable<string> Roles { get { return _roles ?? Enumerable.Empty<string>(); } }

        public bool AllUsers { get { return _allUsers; } }
    }

    public class SendMessageResponse
    {
        public bool Success { get; set; }

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }
    }
}
