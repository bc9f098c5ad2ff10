namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// Stored names of who created and who last changed an entity, shown beside the envelope's
    /// user ids.
    /// </summary>
    public class BaseEntity
    {
        public string CreatorName { get; set; }

        public string ModifierName { get; set; }
    }
}
