/*
 * Holds one entity parameter: its name, its value written as literal text, that value's logical
 * data type, and whether it takes several values.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class EntityParameter : IEntityParameter
    {
        public string ParameterName { get; set; }
        public string LiteralValue { get; set; }
        public AttributeLogicalDataType ValueType { get; set; }
        public bool IsMultivalued { get; set; }
    }
}
