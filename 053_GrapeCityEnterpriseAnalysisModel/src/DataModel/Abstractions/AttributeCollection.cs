using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions
{
    /// <summary>
    /// The attributes of one entity, found by name; an added attribute gets the entity as owner.
    /// </summary>
    public class AttributeCollection : IEnumerable<IAttribute>
    {
        private readonly IEntity _owner;
        private readonly List<IAttribute> _attributes = new List<IAttribute>();

        public AttributeCollection(IEntity owner)
        {
            _owner = owner;
        }

        public IAttribute Find(string attributeName)
        {
            return _attributes.Find(a => a.Name.IEquals(attributeName));
        }

        public void Add(IAttribute attribute)
        {
            attribute.Entity = _owner;
            _attributes.Add(attribute);
        }

        public bool Contains(IAttribute attribute)
        {
            return _attributes.Contains(attribute);
        }

        public IEnumerator<IAttribute> GetEnumerator() => _attributes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
