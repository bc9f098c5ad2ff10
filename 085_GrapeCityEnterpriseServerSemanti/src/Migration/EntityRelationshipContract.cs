using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Entity relationship
    /// </summary>
    public sealed class EntityRelationshipContract
    {
        /// <summary>
        /// Entity Id
        /// </summary>
        public Guid BaseEntityId { get; set; }

        /// <summary>
        /// Related entities
        /// </summary>
        public List<EntityRelationshipNode> RelatedEntities { get; set; } = new List<EntityRelationshipNode>();
    }

    /// <summary>
    /// Entity relationship node
    /// </summary>
    public sealed class EntityRelationshipNode
    {
        /// <summary>
        /// Entity Id
        /// </summary>
        public Guid EntityId { get; set; }

        /// <summary>
        /// Is aggregates table only
        /// </summary>
        public bool IsAggregatesOnly { get; set; }

        /// <summary>
        /// Text of the relationship
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Path of the relationship node
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Is hidden
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// To control whether node has children
        /// The has children value is calculated according to the setting(hide hidden value in the semantic layer) in app settings, 
        /// it's used to inform the current environment whether there is children inside entity
        /// node.
        /// </summary>
        public bool HasManyChildren { get; set; }
    }
}
