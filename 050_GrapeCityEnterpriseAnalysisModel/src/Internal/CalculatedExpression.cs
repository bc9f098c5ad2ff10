/*
 * Holds one calculated expression as plain settable properties: the owning entity id, its name,
 * its logical result type, the expression text, its kind, and flags for hidden and error states.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class CalculatedExpression : ICalculatedExpression
    {
        public string EntityId { get; set; }
        public string Name { get; set; }
        public AttributeLogicalDataType DataType { get; set; }
        public string Expression { get; set; }

        public CalculatedExpressionType Type { get; set; }
        public bool IsHidden { get; set; }
        public bool IsError { get; set; }
    }
}
