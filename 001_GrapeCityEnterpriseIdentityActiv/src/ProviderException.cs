namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    /// <summary>
    /// Exception thrown by LDAP security provider.
    /// </summary>
    public sealed class ProviderException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ProviderException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public ProviderException(string message, Exception innerException) : base(message, innerException) { }
    }
}
