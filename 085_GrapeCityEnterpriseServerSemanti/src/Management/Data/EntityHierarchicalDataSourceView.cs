/*
 * Turns separator-delimited path strings into EntityHierarchyData nodes of an entity's role
 * hierarchy. EntityHierarchyDataFactory makes the root node for a fixed base entity and child
 * nodes from a parent and a role. EntityHierarchicalDataSourceView resolves a path by rebuilding
 * the whole chain from the root through that factory on every call, with no caching, and returns
 * either the node itself (Seek) or its children (Select).
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Data
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "EntityHierarchyDataSource.cs")]
    internal sealed class EntityHierarchyDataFactory : IHierarchyDataFactory
    {
        private readonly Entity _baseEntity;

        public EntityHierarchyDataFactory(Entity baseEntity)
        {
            if (baseEntity == null)
                throw new ArgumentNullException("baseEntity");

            _baseEntity = baseEntity;
        }

        #region IHierarchyDataFactory members

        public EntityHierarchyData Create()
        {
            return new EntityHierarchyData(_baseEntity);
        }

        public EntityHierarchyData Create(EntityHierarchyData parent, Role role)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            if (role == null)
                throw new ArgumentNullException("role");

            return new EntityHierarchyData(parent, role);
        }
        #endregion
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "EntityHierarchyDataSource.cs")]
    internal sealed class EntityHierarchicalDataSourceView
    {
        /// <summary>
        /// Marks the root; a resolvable path begins with this segment followed by role Guids.
        /// </summary>
        internal const string BaseEntityPath = "<BaseEntity>";

        private readonly IHierarchyDataFactory _factory;
        private readonly string _pathSeparator;

        public EntityHierarchicalDataSourceView(IHierarchyDataFactory factory, char pathSeparator)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");

            _factory = factory;
            _pathSeparator = new string(new[] { pathSeparator });
        }

        #region Seek

        public EntityHierarchyData Seek(string viewPath)
        {
            return string.IsNullOrEmpty(viewPath) ? CreateData(BaseEntityPath) : CreateData(viewPath);
        }

        #endregion

        #region Select

        public IEnumerable<EntityHierarchyData> Select(string viewPath)
        {
            var result = new List<EntityHierarchyData>();

            // An empty path yields a list holding only the root, not the root's children.
            if (string.IsNullOrEmpty(viewPath))
            {
                result.Add(CreateData(BaseEntityPath));
            }
            else
            {
                result.AddRange(CreateData(viewPath).Children);
            }

            return result;
        }

        #endregion

        #region Private methods

        private EntityHierarchyData CreateData(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            if (path == BaseEntityPath)
            {
                return _factory.Create();
            }
            else
            {
                // With separator '/', the path <BaseEntity>/g1/g2 splits into three parts and
                // recurses on <BaseEntity>/g1, then on <BaseEntity>, which returns the root; g1 is
                // then looked up among the root entity's fields and g2 among the fields of g1's
                // node.
                string[] parts = path.Split(new[] { _pathSeparator }, StringSplitOptions.None);
                // A single segment other than the root marker cannot be resolved, so a path not
                // starting with <BaseEntity> ends here with InvalidOperationException.
                if (parts.Length <= 1)
                    throw new InvalidOperationException("The path is incorrect.");

                string parentPath = string.Join(_pathSeparator, parts, 0, parts.Length - 1);
                EntityHierarchyData parent = CreateData(parentPath);
                // The last segment must parse as a Guid, and the field found must be a Role or the
                // cast throws.
                Role role = (Role)parent.Entity.Fields.Find(new Guid(parts[parts.Length - 1]));
                return _factory.Create(parent, role);
            }
        }

        #endregion
    }
}
