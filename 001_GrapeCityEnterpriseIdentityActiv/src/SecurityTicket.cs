/*
 * Issues and reads signed text tickets that carry a user name and optional serialized user data.
 * Create builds the ticket through CreateInternal, and Parse reverses it by checking the signature
 * before rebuilding a SecurityTicket through UserData.Deserialize. Both depend on the shared
 * process-wide key. Parse returns null for every rejected or failing ticket.
 */
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    internal sealed class SecurityTicket
    {
        private const bool CacheUserData = true;

        // Signs the tickets this process issues; a ticket made elsewhere fails to parse.
        private static readonly byte[] TicketKey = RandomNumberGenerator.GetBytes(32);

        private readonly string _userName;
        private readonly UserData _userData;

        private SecurityTicket(string username, UserData userData)
        {
            _userName = username;
            _userData = userData;
        }

        public string UserName => _userName;

        public UserData UserData => _userData;

        /// <summary>
        /// Tries the full ticket first. If that ticket is null or too long, it issues one with
        /// empty user data and reports this through isCached.
        /// </summary>
        public static string Create(string username, UserData userData, out bool isCached)
        {
            string userDataString = userData == null ? "" : userData.Serialize();
            string s = CreateInternal(username, userDataString);
            // The Base64 form of n bytes is 4·ceil(n/3) characters, so 4096 characters allow 3072
            // bytes, or 3040 bytes of text before the 32-byte MAC.
            if (s != null && s.Length <= 4096)
            {
                isCached = true;
                return s;
            }

            isCached = false;
            return CreateInternal(username, "");
        }

        private static string CreateInternal(string username, string userDataString)
        {
            // Format: <user name>|<user data>, followed by its HMAC-SHA256
            string data = username + "|" + userDataString;

            byte[] rgbHashedData = Encoding.UTF8.GetBytes(data);
            // The ticket is the UTF-8 text followed by its 32-byte MAC, all Base64-encoded.
            return Convert.ToBase64String(rgbHashedData.Concat(HMACSHA256.HashData(TicketKey, rgbHashedData)).ToArray());
        }

        public static SecurityTicket Parse(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;

            try
            {
                byte[] rgbData = Convert.FromBase64String(s);
                // The last 32 bytes must equal the MAC of the rest, compared in constant time.
                // Shorter input cannot hold a MAC at all.
                if (rgbData.Length < 32 || !CryptographicOperations.FixedTimeEquals(rgbData[^32..], HMACSHA256.HashData(TicketKey, rgbData[..^32])))
                    return null;
                rgbData = rgbData[..^32];
                string data = Encoding.UTF8.GetString(rgbData);
                int index = data.IndexOf('|');
                // The text splits at the first '|'. A missing separator (-1) or an empty user name
                // (0) is rejected.
                if (index < 1)
                    return null;

                string username = data.Substring(0, index);
                string userDataString = data.Substring(index + 1);
                return new SecurityTicket(username, UserData.Deserialize(username, userDataString));
            }
            catch (Exception e)
            {
                // Invalid Base64 and deserialization errors end here and yield null, the same
                // result as a bad signature.
                string err = "Unable to decrypt token.";

                Logger.Exception(e, err);
                Console.WriteLine(err, e);

                return null;
            }
        }
    }
}
