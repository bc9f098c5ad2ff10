/*
 * Shared base for Function and Procedure. It holds the schema-qualified name, the parameter list
 * and a result Parameter, all fixed at construction.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public abstract class FunctionalItem : RelationalSchemaItem
    {
        protected FunctionalItem(string schema, string name, IEnumerable<Parameter> parameters, Parameter result)
            : base(schema, name)
        {
            Parameters = parameters;
            Result = result;
        }

        public IEnumerable<Parameter> Parameters { get; private set; }
        public Parameter Result { get; private set; }
    }
}
