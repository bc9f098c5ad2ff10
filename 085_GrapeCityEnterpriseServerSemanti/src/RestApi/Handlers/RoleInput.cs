using System;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    /// <summary>
    /// A role to create between two entities over a relation binding, or the existing role to
    /// replace.
    /// </summary>
    internal struct cp
    {
        public Guid roleId;
        public string binding;
        public Guid baseEntityId;
        public Guid targetEntityId;
        public string name;
        public string description;
    }
}
