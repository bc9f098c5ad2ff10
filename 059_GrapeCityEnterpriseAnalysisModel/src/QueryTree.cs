/*
 * Builds candidate join trees over a set of entities and ranks them. CreateQueryTrees sorts the
 * entities with the model's CompareEntity and tries, as a root, each entity that compares equal to
 * the first. Other entities are attached along the first model path, and a to-many step is
 * followed only where the relation allows bidirectional cross filtering. Peers ranking equal to
 * the root are attached last, and attaching any of them sets the tree's one-to-many flag. Compare
 * orders trees by that flag and then by depth, for GetQueryTreeInfor to choose from.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    internal class QueryTree
    {
        private TreeNode _baseNode;

        private bool _hasOneToMay;

        internal QueryTree(TreeNode baseNode,bool hasOneToMany)
        {
            _baseNode = baseNode;
            _hasOneToMay = hasOneToMany;
        }

        /// <summary>
        /// Counts the nodes on the longest root-to-leaf path; a lone root gives 1.
        /// </summary>
        internal int Depth { get => BaseNode.GetDepth(); }

        /// <summary>
        /// Negative means this tree ranks first. Example: with equal flags, depths 2 and 4 give -2.
        /// </summary>
        internal int Compare(QueryTree tree)
        {
            if (HasOneToMay && !tree.HasOneToMay)
            {
                return 1;
            }

            if (!HasOneToMay && tree.HasOneToMay)
            {
                return -1;
            }

            return this.Depth - tree.Depth;
        }

        /// <summary>
        /// An empty list gives true.
        /// </summary>
        internal bool HasAllEntities(IEnumerable<string> entities)
        {
            foreach (var ent in entities)
            {
                if (!BaseNode.HasNode(ent))
                {
                    return false;
                }
            }

            return true;
        }


        internal TreeNode BaseNode { get => this._baseNode; }

        internal bool HasOneToMay { get => _hasOneToMay; }



        /// <summary>
        /// Preorder list: the root first, then each child subtree in insertion order.
        /// </summary>
        internal IReadOnlyList<string> GetEntities()
        {
            var entities = new List<string>();
            this._baseNode.GetEntities(entities);
            return entities;
        }


        internal static List<QueryTree> CreateQueryTrees(List<string> entitys,IModelContext model)
        {
            List<QueryTree> result = new List<QueryTree>();

#pragma warning disable 612
            // Sorts the passed list in place.
            entitys.Sort((x, y) => model.CompareEntity(x, y));
#pragma warning restore 612


            var baseEnt = entitys.FirstOrDefault();
            foreach (var ent in entitys)
            {
#pragma warning disable 612
                // After sorting, roots are the leading run of entities comparing equal to the
                // first. The loop stops at the first entity that ranks after it.
                if (model.CompareEntity(baseEnt,ent)<0)
#pragma warning restore 612
                {
                    break;
                }

                // Each root gets a fresh tree, so one candidate is produced per root.
                var node = new TreeNode(model.GetEntity(ent),false);
                List<string> notAddEntities = new List<string>();
                foreach (var targetEnt in entitys)
                {
                    if (targetEnt==ent) //自身
                    {
                        continue;
                    }
#pragma warning disable 612
                    else if (model.CompareEntity(targetEnt,ent)==0)
#pragma warning restore 612
                    {
                        // Peers ranking equal to the root are deferred until all other entities
                        // have been attached.
                        notAddEntities.Add(targetEnt);
                        continue;
                    }
                    AddNode(node, targetEnt,model);
                }

                bool hasOneToMay = false;
                foreach (var targetEnt in notAddEntities)
                {
                    // A non-null result means the peer was attached, which flags the tree as
                    // one-to-many.
                    var addNode = AddNode(node, targetEnt, model);
                    if (addNode!=null)
                    {
                        hasOneToMay = true;
                    }
                }


                var queryTree = new QueryTree(node, hasOneToMay);
                result.Add(queryTree);
            }


            return result;
        }

        /// <summary>
        /// Returns baseNode itself for the root's own name. Returns null when the name is null,
        /// when there is no path, or when GetPaths's end entity is not baseNode's entity.
        /// </summary>
        private static TreeNode AddNode(TreeNode baseNode, string nodeName, IModelContext model)
        {
            if (nodeName == null)
            {
                return null;
            }

            if (nodeName == baseNode.Name)
            {
                return baseNode;
            }

            var (endEntity, paths) = model.GetPaths(baseNode.Name, nodeName);
            if (paths == null)
            {
                return null;
            }

            if (endEntity != baseNode.Entity)
            {
                return null;
            }

            return AddChild(baseNode, paths, nodeName);
        }


        /// <summary>
        /// Walks the relations recursively, reusing the existing child for each step's target
        /// entity or creating one. A new node is linked only after the rest of the path succeeds,
        /// so a failed deeper step leaves no new partial branch. Returns the node for the first
        /// step, not for the final target.
        /// </summary>
        private static TreeNode AddChild(TreeNode baseNode,IEnumerable<IRelation> paths,string targetEntity)
        {
            if (paths == null)
            {
                return null;
            }

            var path = paths.FirstOrDefault();
            if (path == null)
            {
                return null;
            }
            // A Many or ManyMay step is refused unless the relation has bidirectional cross
            // filtering; accepted ones create nodes flagged as to-many.
            bool isToMany = path.TargetCardinality == Cardinality.Many || path.TargetCardinality == Cardinality.ManyMay;
            if (isToMany && !path.BidirectionCrossFiltering)
            {
                return null;
            }

            var targetEnt = path.TargetEntity;

            var node = baseNode.FindChildNode(targetEnt.Name);
            bool nodeIsNew = false;
            if (node == null)
            {
                node = new TreeNode(targetEnt,isToMany);
                nodeIsNew = true;
            }

            var subPath = paths.Skip(1);
            if (subPath.Any())
            {
                var resultNode = AddChild(node,subPath,targetEntity);
                if (resultNode == null)
                {
                    return null;
                }
            }
            if (nodeIsNew)
            {
                baseNode.AddChild(node);
            }

            return node;
        }

    }
}
