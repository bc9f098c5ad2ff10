/*
 * Describes an in-app message recipient as an IMessageAddress. It holds an address string, a
 * display name and a type tag from AppMessageRecipientType that says whether the address is a
 * user, role or organization.
 */
using Grapecity.Enterprise.Server.Services.Message;

namespace Grapecity.Enterprise.Server.Model
{
    /// <summary>
    /// String tags for AddressType; the class holds constants only.
    /// </summary>
    public class AppMessageRecipientType
    {
        public const string User = "user";
        public const string Role = "role";
        public const string Organization = "organization";
    }
    public class AppMessageRecipient : IMessageAddress
    {
        private readonly string _address;
        private readonly string _addressType;
        private readonly string _displayName;

        /// <summary>
        /// Leaves all fields null and can only be called from derived types.
        /// </summary>
        protected AppMessageRecipient()
        { }

        /// <summary>
        /// Values are stored as given, without checks; displayName defaults to an empty string, not
        /// null.
        /// </summary>
        public AppMessageRecipient(string addr, string addrType, string displayName = "")
        {
            this._address = addr;
            this._addressType = addrType;
            _displayName = displayName;
        }

        public string Address
        {
            get
            {
                return _address;
            }
        }

        public string AddressType
        {
            get
            {
                return _addressType;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
    }
}
