using System;

namespace GrapeCity.Enterprise.Server.Semantic.Storage
{
    /// <summary>
    /// A stored model (draft or document) that is not found. Message is the resource key of the
    /// error text; EntityId names the model that was asked for.
    /// </summary>
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message, string entityId)
            : base(message)
        {
            EntityId = entityId;
        }

        public string EntityId { get; }
    }
}
