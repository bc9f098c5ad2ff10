/*
 * A database function with exactly the shape of FunctionalItem. Only its type distinguishes it
 * from Procedure.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class Function : FunctionalItem
    {
        public Function(string schema, string name, IEnumerable<Parameter> parameters, Parameter result)
            : base(schema, name, parameters, result)
        {
        }
    }
}
