/*
 * Pairs a tag identifier with a document revision in one object.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    class UnionType
    {
        public string TagId { get; set; }
        public Revision<Document> Rev { get; set; }
    }
}
