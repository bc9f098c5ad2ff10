/*
 * Holds the user name and password for the Java data source service, both starting at built-in
 * values. MigrateFromPrevious copies them from a V50 node as they are, nulls included.
 * NeedSerialize is true when either value differs from its default, and Simplize nulls whichever
 * one equals its default.
 */
using System;

namespace ConfigMigration.Configuration.V51
{
    public class JavaDataSourceServiceAuth : IConfigNode
    {
        private const string DefaultUserName = "java_service";
        private const string DefaultPassword = "JAVA_SERVICE_PASSWORD_PLACEHOLDER";

        public string UserName { get; set; } = DefaultUserName;
        public string Password { get; set; } = DefaultPassword;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.JavaDataSourceServiceAuth auth)
            {
                UserName = auth.UserName;
                Password = auth.Password;

                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // The comparison is ordinal and case-sensitive; a null value differs from its default
            // and so needs writing.
            return !string.Equals(UserName, DefaultUserName) || !string.Equals(Password, DefaultPassword);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new JavaDataSourceServiceAuth()
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password
            };
        }
    }
}
