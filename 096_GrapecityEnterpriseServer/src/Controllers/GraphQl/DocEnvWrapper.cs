/*
 * Pairs a tag id string with a document envelope so both travel as one object.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class DocEnvWrapper
    {
        public string TagId { get; set; }
        public Envelope<Document> Env { get; set; }
    }
}
