namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Credentials the data source service uses to authenticate, written only when they differ from
    /// the built-in pair.
    /// </summary>
    public class JavaDataSourceServiceAuth : IConfigNode
    {
        /// <summary>
        /// Default username.
        /// </summary>
        private const string DefaultUserName = "java_service";

        /// <summary>
        /// Default password.
        /// </summary>
        private const string DefaultPassword = "<java-service-password>";

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.JavaDataSourceServiceAuth oldObj)
            {
                // Null old values are copied as they are; NeedSerialize then treats null as
                // differing from the default and keeps the node.
                UserName = oldObj.UserName;
                Password = oldObj.Password;
                return this;
            }

            // Null signals that the previous node was of another type.
            return null;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // Ordinal, case-sensitive comparison, so a user name that differs only in case counts
            // as customised.
            return !string.Equals(UserName, DefaultUserName) ||
                   !string.Equals(Password, DefaultPassword);
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public IConfigNode Simplize(IConfigNode root)
        {
            // Defaults become null so that only the customised field is written.
            return new JavaDataSourceServiceAuth
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password
            };
        }

        /// <summary>
        /// Gets or sets the username of authentication for data source service.
        /// </summary>
        public string UserName { get; set; } = DefaultUserName;

        /// <summary>
        /// Gets or sets the password of authentication for data source service.
        /// </summary>
        public string Password { get; set; } = DefaultPassword;
    }
}
