/*
 * Holds the user name and password for the data source service. The defaults are the same strings
 * as in DataSourceService. Migration is not supported and yields null.
 */
using System;

namespace ConfigMigration.Configuration.V50
{
    public class JavaDataSourceServiceAuth : IConfigNode
    {
        const string DefaultUserName = "java_service";
        const string DefaultPassword = "PLACEHOLDER_PASSWORD";

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Compares by value, so changing either field is enough to make the node serialize.
            // Simplize then sets to null only the field that still has its default.
            return !string.Equals(UserName, DefaultUserName) || !string.Equals(Password, DefaultPassword);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new JavaDataSourceServiceAuth()
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password,
            };
        }

        public string UserName { get; set; } = DefaultUserName;
        public string Password { get; set; } = DefaultPassword;
    }
}
