/*
 * Adapts System.Net.Mail.MailAddress to IMessageAddress. Address and DisplayName are read straight
 * from the wrapped instance, and the type string is fixed.
 */
using Grapecity.Enterprise.Server.Services.Message;
using System.Net.Mail;

namespace Grapecity.Enterprise.Server.Model
{
    public class EmailAddress : IMessageAddress
    {
        private readonly MailAddress _mailAddr;

        /// <summary>
        /// Leaves the wrapped address null, so reading Address or DisplayName throws
        /// NullReferenceException.
        /// </summary>
        protected EmailAddress()
        { }

        public EmailAddress(MailAddress mailAddr)
        {
            _mailAddr = mailAddr;
        }

        public EmailAddress(string address, string displayName = null)
        {
            // MailAddress parses the text here, so a malformed, null or empty address throws at
            // construction.
            _mailAddr = new MailAddress(address, displayName);
        }

        public string Address
        {
            get
            {
                return _mailAddr.Address;
            }
        }

        public string DisplayName
        {
            get
            {
                return _mailAddr.DisplayName;
            }
        }

        public string AddressType
        {
            get
            {
                return "email address";
            }
        }
    }
}
