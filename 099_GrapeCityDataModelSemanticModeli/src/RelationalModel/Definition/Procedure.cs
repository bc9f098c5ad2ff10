/*
 * A stored procedure with exactly the shape of FunctionalItem. Only its type distinguishes it from
 * Function.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class Procedure : FunctionalItem
    {
        public Procedure(string schema, string name, IEnumerable<Parameter> parameters, Parameter result)
            : base(schema, name, parameters, result)
        {
        }
    }
}
