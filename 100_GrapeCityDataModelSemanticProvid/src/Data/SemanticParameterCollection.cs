/*
 * Parameter collection that is just a List of parameters marked as IDataParameterCollection, with
 * no members of its own.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal sealed class SemanticParameterCollection : List<IDataParameter>, IDataParameterCollection
    {
    }
}
