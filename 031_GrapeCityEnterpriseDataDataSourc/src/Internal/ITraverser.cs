/*
 * Contract for walking nodes of type T: naming them, flagging sub-tables, and splitting those that
 * need it into DataColumn entries.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    internal interface ITraverser<T>
    {
        bool NeedDestruct(T node);

        IEnumerable<DataColumn<T>> Destruct(T node);

        string GetNodeName(T node);

        bool IsSubTable(T node);
    }
}
