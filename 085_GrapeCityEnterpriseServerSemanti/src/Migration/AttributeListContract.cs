using System;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Atttribute list
    /// </summary>
    public sealed class AttributeListContract
    {
        /// <summary>
        /// Attribute lists
        /// </summary>
        public AttributeListEntry[] Entries { get; set; }

        /// <summary>
        /// Is delete permitted
        /// </summary>
        public bool IsDeletePermitted { get; set; }

        /// <summary>
        /// Is aggregates only
        /// </summary>
        public bool IsAggregatesOnly { get; set; }
    }

    /// <summary>
    /// Atttribute list entry
    /// </summary>
    public sealed class AttributeListEntry
    {
        /// <summary>
        /// Id of the entry
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the entry
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// With variations or not
        /// </summary>
        public bool WithVariations { get; set; }

        /// <summary>
        /// Variations of current concept
        /// </summary>
        public AttributeListEntryVariation[] Variations { get; set; }

        /// <summary>
        /// Data Type of current concept
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Type of current concept
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Is Logical column (Attribute)
        /// </summary>
        public bool IsLogicalColumn { get; set; }

        /// <summary>
        /// Is hidden
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// is concept selectable
        /// </summary>
        public bool IsSelectable { get; set; }

        /// <summary>
        /// error description
        /// </summary>
        public string ErrorDescription { get; set; }
    }

    /// <summary>
    /// Atttribute list entry variation
    /// </summary>
    public sealed class AttributeListEntryVariation
    {
        /// <summary>
        /// Id of the variation
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the variation
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Data Type of current concept
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Type of current concept
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Is Selectable.
        /// </summary>
        public bool IsSelectable { get; set; }

        /// <summary>
        /// Is Hidden.
        /// </summary>
        public bool IsHidden { get; set; }
    }
}
