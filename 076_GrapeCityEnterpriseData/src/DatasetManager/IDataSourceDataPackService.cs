using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Reads a data source's data pack for a version as a stream, and imports a base64 pack,
    /// returning its id and version.
    /// </summary>
    public interface IDataSourceDataPackService
    {
        Task<Stream> ReadDataSourceDataPackAsync(string datasourceId, int version, string schemaDefinitionJson);

        (string datasourceId, int version) ImportDataSourceDataPack(string base64DataPack);
    }
}
