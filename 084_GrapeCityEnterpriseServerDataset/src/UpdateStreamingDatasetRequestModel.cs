/*
 * Adds a dataset id and a structure-changed flag to the inherited create request; the inherited
 * IsValid checks neither of them.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class UpdateStreamingDatasetRequestModel : AddStreamingDatasetRequestModel
    {
        public string DatasetId { get; set; }

        public bool IsTableStructureChanged { get; set; }
    }
}
