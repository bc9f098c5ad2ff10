using System;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// An attribute to add from a related entity's attribute; BindingsPath is the role path as
    /// colon-separated bindings.
    /// </summary>
    public sealed class CyravexAddAttributeFromRelatedAttributeContract
    {
        public string BindingsPath { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// An attribute to add from a data field (a SQL expression over the entity's table).
    /// </summary>
    public sealed class CyravexAddAttributeFromDataFieldContract
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Expression { get; set; }
    }

    /// <summary>
    /// A SQL-expression attribute to save: a new one, or the given one changed.
    /// </summary>
    public sealed class CyravexSaveAttributeFromSQLExpressionContract
    {
        public Guid AttributeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Expression { get; set; }
    }
}
