/*
 * Tells the flattener how to walk BSON values: documents split into their named fields, arrays are
 * marked as sub-tables, and any other value is a leaf.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    internal class BsonValueTraverser : ITraverser<BsonValue>
    {
        public bool NeedDestruct(BsonValue node)
        {
            return node.IsBsonDocument;
        }

        public IEnumerable<DataColumn<BsonValue>> Destruct(BsonValue node)
        {
            return node.AsBsonDocument.Elements.Select(e => new DataColumn<BsonValue>()
            {
                Name = e.Name,
                Value = e.Value
            });
        }

        public string GetNodeName(BsonValue node)
        {
            // Leaf names therefore come only from the field path the flattener builds.
            return string.Empty;
        }

        public bool IsSubTable(BsonValue node)
        {
            return node.IsBsonArray;
        }
    }
}
