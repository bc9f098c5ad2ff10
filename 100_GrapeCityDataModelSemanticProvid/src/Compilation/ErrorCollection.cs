/*
 * A named list type for Error values that adds no members of its own.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    public class ErrorCollection : List<Error>
    {
    }
}
