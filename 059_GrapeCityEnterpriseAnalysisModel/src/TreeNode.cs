/*
 * A node in a join tree that holds one model entity, a to-many flag and an ordered list of
 * children. QueryTree builds trees of these nodes and queries them recursively for depth, name
 * membership and the flattened entity list.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    internal class TreeNode
    {
        private IEntity _entity;
        

        private bool _oneToMany;

        private List<TreeNode> _childNodes;

        internal TreeNode(IEntity entity,bool oneToMany)
        {
            _entity = entity;
            _oneToMany = oneToMany;
            _childNodes = new List<TreeNode>();
        }

        internal bool OneToMay { get => _oneToMany;  }

        internal IEntity Entity { get => _entity; }

        internal string Name { get => _entity.Name; }


        internal int GetDepth()
        {
            if (!_childNodes.Any())
            {
                return 1;
            }

            return 1 + _childNodes.Select(node => node.GetDepth()).Max();
        }


        /// <summary>
        /// Depth-first search by entity name over this node and all its descendants.
        /// </summary>
        internal bool HasNode(string name)
        {
            if (this.Name == name)
            {
                return true;
            }

            return _childNodes.Any(node => node.HasNode(name));
        }


        internal IEnumerable<TreeNode> ChildNodes { get => _childNodes; }

        internal void AddChild(TreeNode node)
        {
            _childNodes.Add(node);
        }

        /// <summary>
        /// Searches only direct children, which is why QueryTree.AddChild reuses nodes one level at
        /// a time.
        /// </summary>
        internal TreeNode FindChildNode(string name)
        {
            return _childNodes.FirstOrDefault(node=>node.Name==name);
        }

        /// <summary>
        /// Appends names in preorder into the caller's list without removing duplicates.
        /// </summary>
        internal void GetEntities(List<string> entities)
        {
            entities.Add(this.Name);
            _childNodes.ForEach(node => node.GetEntities(entities));
        }
    }
}
