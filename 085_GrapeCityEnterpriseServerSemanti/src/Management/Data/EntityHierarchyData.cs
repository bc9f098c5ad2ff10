/*
 * Represents a node in a tree of semantic model entities linked by roles. The root wraps a base
 * entity; each child wraps one role of its parent's entity, points at that role's related entity
 * and takes the role's name. Children are rebuilt and sorted by name on every read.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Data
{
  [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "EntityHierarchyDataSource.cs")]
  internal class EntityHierarchyData
  {
    private const string BaseEntityPath = "<BaseEntity>";

    private readonly Entity _entity;
    private readonly EntityHierarchyData _parent;
    private readonly Role _parentRole;
    private readonly string _name;

    public EntityHierarchyData(Entity baseEntity)
    {
      if (baseEntity == null)
        throw new ArgumentNullException(nameof(baseEntity));
      // A root node keeps no parent or role, so Path returns the base entity marker for it.
      this._entity = baseEntity;
      this._name = baseEntity.Name;
    }

    public EntityHierarchyData(EntityHierarchyData parent, Role role)
    {
      if (parent == null)
        throw new ArgumentNullException(nameof(parent));
      if (role == null)
        throw new ArgumentNullException(nameof(role));
      this._entity = role.RelatedEntity;
      this._parent = parent;
      this._parentRole = role;
      this._name = role.Name;
    }

    public string Name => this._name;

    public IEnumerable<EntityHierarchyData> Children
    {
      get
      {
        // An entity with no roles yields an empty list.
        List<EntityHierarchyData> entityHierarchyDataList = new List<EntityHierarchyData>();
        foreach (Role role in this._entity.Roles)
          entityHierarchyDataList.Add(new EntityHierarchyData(this, role));
        // Orders sibling nodes by name using culture-sensitive string.Compare.
        entityHierarchyDataList.Sort(new EntityHierarchyData.Comparer());
        return entityHierarchyDataList;
      }
    }

    public EntityHierarchyData Parent => this._parent;

    /// <summary>
    /// The root gets a fixed marker; every other node uses its role's Id.
    /// </summary>
    public string Path => _parentRole == null ? BaseEntityPath : this._parentRole.Id.ToString();

    public Entity Entity => this._entity;

    public Role ParentRole => this._parentRole;

    private class Comparer : IComparer<EntityHierarchyData>
    {
      public int Compare(EntityHierarchyData x, EntityHierarchyData y)
      {
        // Two identical references, including two nulls, are equal, and a null sorts before any
        // node.
        if (x == y)
          return 0;
        if (x == null)
          return -1;
        return y == null ? 1 : string.Compare(x._name, y._name);
      }
    }
  }
}
