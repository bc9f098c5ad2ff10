namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Credentials that MemoryDB proxy callers use to activate or deactivate the service.
    /// </summary>
    public class MemoryServiceAuth : IConfigNode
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
        /// Gets or sets the username of authentication for memoryDB service.
        /// </summary>
        public string UserName { get; set; } = DefaultUserName;

        /// <summary>
        /// Gets or sets the password of authentication for memoryDB service.
        /// </summary>
        public string Password { get; set; } = DefaultPassword;

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Null values in the old node are copied as they are.
            if (prevNode is V51.MemoryServiceAuth oldObj)
            {
                UserName = oldObj.UserName;
                Password = oldObj.Password;
                return this;
            }

            // For any other prevNode the defaults are kept, and null is never returned, because
            // MemoryDBProxy casts the result.
            return this;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // Ordinal, case-sensitive comparison against the built-in credentials.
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
            return new MemoryServiceAuth
            {
                UserName = string.Equals(UserName, DefaultUserName) ? null : UserName,
                Password = string.Equals(Password, DefaultPassword) ? null : Password
            };
        }
    }
}
