/*
 * Resolves a role's relation binding to the named relation in the model's relational data source
 * view, and deletes a role together with its paired role, its relation and an
 * identifying-attribute reference. Remove drives the deletion and calls the two private helpers in
 * a set order around removing the roles from their entities.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling.Definition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Server.Semantic.Management
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "RoleExtensions.cs")]
    internal static class RoleExtensions
    {
        public static Relation GetRelation(this Role role)
        {
            if (role == null) return null;
            if (!(role.Binding is RelationBinding binding)) return null;

            // The cast throws InvalidCastException if the view is not relational. The first
            // relation whose name matches the binding is returned, or null if none matches.
            var view = (RelationalDataSourceView)role.SemanticModel.DataSourceView;
            return view.Relations.FirstOrDefault(x => x.Name == binding.Name);
        }

        /// <summary>
        /// RemoveRelation must run first because its count includes this role, which is still in
        /// the entity. RelatedRole must be non-null, or a NullReferenceException is thrown.
        /// </summary>
        public static void Remove(this Role role)
        {
            RemoveRelation(role);
            role.RelatedRole.Entity.Fields.Remove(role.RelatedRole);
            RemoveAttributeRefferencePath(role);
            role.Entity.Fields.Remove(role);

        }


        private static void RemoveRelation(Role role)
        {
            var relation = role.GetRelation();
            if (relation == null) return;

            // This counts the roles on this entity that are bound to the same relation name. For
            // example, with two roles bound to "R" the count is 2, so "R" is kept.
            var count = role.Entity.Roles.Count(x => x.Binding.Name == relation.Name);
            if (count > 1) return; //dependent role

            if (!(role.Binding is RelationBinding binding)) return;
            var view = (RelationalDataSourceView)role.SemanticModel.DataSourceView;
            view.Relations.Remove(relation);
        }

        private static void RemoveAttributeRefferencePath(Role role)
        {
            AttributeReference attribute = null;
            // Only the first identifying reference whose path has a step with this role's Id is
            // removed; any later matches stay.
            foreach (var attributeReference in role.Entity.IdentifyingAttributes)
            {
                var path = attributeReference.Path.FirstOrDefault(x => x.RoleId == role.Id);
                if (path != null)
                {
                    attribute = attributeReference;
                    break;
                }

            }
            if (attribute != null)
                role.Entity.IdentifyingAttributes.Remove(attribute);

        }
    }
}
