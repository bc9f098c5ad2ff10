/*
 * Identifies a model document, with an optional fixed document id.
 */
namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    public struct ModelId
    {
        public string ModelDocumentId { get; set; }
        public string FixedModelDocumentId { get; set; }
    }
}
