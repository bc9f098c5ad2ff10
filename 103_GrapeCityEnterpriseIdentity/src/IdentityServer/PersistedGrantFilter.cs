namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    /// <summary>
    /// Filter on persisted grants; an empty value matches any.
    /// </summary>
    public class PersistedGrantFilter
    {
        public string SubjectId { get; set; }

        public string SessionId { get; set; }

        public string ClientId { get; set; }

        public string Type { get; set; }
    }
}
