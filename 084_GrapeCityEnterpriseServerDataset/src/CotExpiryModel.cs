/*
 * Pairs a document id with an expiry time held as a long.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class CotExpiryModel
    {
        public string documentId { get; set; }

        public long expiryTime { get; set; }
    }
}
