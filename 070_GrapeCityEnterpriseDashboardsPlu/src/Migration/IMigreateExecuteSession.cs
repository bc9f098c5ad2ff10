using Grapecity.Enterprise.Server.Storage;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration
{
    /// <summary>
    /// What migrators may read from storage while they run: another document by id.
    /// </summary>
    public interface IMigreateExecuteSession
    {
        Document GetDocument(string dcumentId);
    }
}
