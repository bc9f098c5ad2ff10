/*
 * Represents a SQL variable as an expression built from its name, passing false to the base
 * constructor.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class SqlVariable : SqlExpression
    {
        public SqlVariable(string variableName)
            : base(variableName, false)
        {
        }
    }
}
