/*
 * Holds the credentials that MemoryDBProxy carries, both starting at built-in values.
 * NeedSerialize is true when either value differs, compared ordinally, and Simplize returns a copy
 * with default values nulled. MigrateFromPrevious ignores the previous node and returns that same
 * simplified copy of this instance.
 */
namespace ConfigMigration.Configuration.V51
{
    public class MemoryServiceAuth : IConfigNode
    {
        private const string DefaultUserName = "java_service";
        private const string DefaultPassword = "JAVA_SERVICE_PASSWORD_PLACEHOLDER";

        public string UserName { get; set; } = DefaultUserName;
        public string Password { get; set; } = DefaultPassword;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return new MemoryServiceAuth()
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password
            };
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(UserName, DefaultUserName) || !string.Equals(Password, DefaultPassword);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new MemoryServiceAuth()
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password
            };
        }
    }
}
