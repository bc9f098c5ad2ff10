namespace Belrovan.Server.License
{
    /// <summary>
    /// Identifies a user by id and IP. The same id from another IP is a different identity.
    /// </summary>
    public struct UserIdentity
    {
        public UserIdentity(string userId, string ip)
        {
            UserId = userId;
            Ip = ip;
        }

        public string UserId { get; set; }
        public string Ip { get; set; }

        public override string ToString()
        {
            return UserId + "$" + Ip;
        }
    }
}
