namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// How mail goes out: over SMTP, or through the Gmail API with a Google OAuth client.
    /// </summary>
    public class EmailSettingSMTPSettings
    {
        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public bool EnableSSL { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string SenderName { get; set; }

        public string SenderEmail { get; set; }

        public EmailSenderType EmailSenderType { get; set; }

        public string GoogleClientId { get; set; }

        public string GoogleClientSecret { get; set; }

        /// <summary>
        /// Google OAuth tokens to store (JSON: one key to its token response); kept in the Google
        /// data store, not with these settings.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string GoogleTokens { get; set; }
    }
}
