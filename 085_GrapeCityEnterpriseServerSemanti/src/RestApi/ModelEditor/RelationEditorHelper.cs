/*
 * Validates relation create and update requests against a source entity, and works out the
 * hidden-field and recursion changes for an update. Each validation method throws
 * InvalidRequestException at the first rule that fails, so a request reports one error at a time.
 * Names and descriptions share one regex that rejects angle brackets. A name must also be
 * non-empty and must not clash with any field of the entity. The hidden-field methods return what
 * to add and what to remove without changing the role.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor
{
    using DataContracts;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GrapeCity.DataModel.SemanticModeling.Definition;

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RelationEditorHelper.cs")]
    internal static class RelationEditorHelper
    {
        public static void ValidateNewRelation(NewRelationContract newRelation, Entity sourceEntity)
        {
            CheckName(newRelation.Name);

            CheckDescription(newRelation.Description);

            CheckRoleNameUniqueness(sourceEntity, newRelation.Name);

            // A new relation is defined by exactly one of a binding or a pair of column lists.
            // With no binding both lists are required, and with a binding neither may be given.
            if (newRelation.Binding.IsNullOrEmpty() && (newRelation.SourceColumns.IsNullOrEmpty() || newRelation.TargetColumns.IsNullOrEmpty()))
                throw new InvalidRequestException("Binding or columns must be set.");

            if (!newRelation.Binding.IsNullOrEmpty() && (!newRelation.SourceColumns.IsNullOrEmpty() || !newRelation.TargetColumns.IsNullOrEmpty()))
                throw new InvalidRequestException("Either binding or columns must be set.");

            // This is reached only with no binding and both column arrays non-empty. For example,
            // two source columns with one target column fail here.
            if (newRelation.Binding.IsNullOrEmpty() && newRelation.SourceColumns.Length != newRelation.TargetColumns.Length)
                throw new InvalidRequestException("The same count of columns must be set for source and target.");
        }

        public static void ValidateUpdateRelation(UpdateRelationContract relation, Entity sourceEntity, Role role)
        {
            // These presence checks come first so that the later Cardinality.Value call cannot
            // fail on a missing value.
            if (!relation.Cardinality.HasValue) throw new InvalidRequestException("'Cardinality' must be set.");
            if (!relation.Hidden.HasValue) throw new InvalidRequestException("'Hidden' must be set.");
            if (!relation.Recursive.HasValue) throw new InvalidRequestException("'Recursive' must be set.");
            if (!relation.IncludeSelf.HasValue) throw new InvalidRequestException("'IncludeSelf' must be set.");
            if (relation.HiddenFields == null) throw new InvalidRequestException("'HiddenFields' must be set.");
            
            CheckName(relation.Name);

            // Keeping the role's current name skips the uniqueness check, which would otherwise
            // find the role itself and reject the request.
            if(role.Name != relation.Name) 
                CheckRoleNameUniqueness(sourceEntity, relation.Name);
            
            CheckDescription(relation.Description);

            CheckCardinality(role, relation.Cardinality.Value);
        }

        private static void CheckName(string name)
        {
            // The regex accepts an empty string, so emptiness is tested separately here, and null
            // fails here too.
            if (string.IsNullOrEmpty(name) || !_stringValidationExpressionRegex.IsMatch(name))
            {
                throw new InvalidRequestException("The name of the relation is required and should not contain special characters.");
            }
        }

        private static void CheckDescription(string description)
        {
            if (description != null && !_stringValidationExpressionRegex.IsMatch(description))
            {
                throw new InvalidRequestException(
                    "The relation description should not contain special characters.");
            }
        }

        internal static void CheckRoleNameUniqueness(Entity baseEntity, string name)
        {
            // Any non-null result from Fields.Find means the name is taken, whether the existing
            // field is a role or an attribute.
            var findField = baseEntity.Fields.Find(name);
            if (findField != null)
            {
                string message = findField is Role
                    ? string.Format("Entity '{0}' already has relation with name '{1}'", baseEntity.Id, findField.Name)
                    : string.Format("Entity '{0}' already has attribute with name '{1}'", baseEntity.Id, findField.Name);

                throw new InvalidRequestException(message);
            }
        }

        private static void CheckCardinality(Role role, Cardinality cardinality)
        {
            // A role is direct when it is bound to a relation at its dependent end. Only such
            // roles are limited to ManyToOne or OneToOne, while any other binding accepts every
            // cardinality.
            var isDirect = role.Binding is RelationBinding && ((RelationBinding) role.Binding).RelationEnd == RelationEnd.Dependent;

            var directCardinaityValues = new[] { Cardinality.ManyToOne, Cardinality.OneToOne };
            if (isDirect && !directCardinaityValues.Contains(cardinality))
            {
                throw new InvalidRequestException(string.Format("Cardinality '{0}' is not allowed for direct relation.", cardinality));
            }
        }

        public static IEnumerable<FieldFolderItem> GetHiddenFieldsToAdd(SemanticModel model, Role role, Guid[] newHiddenFields)
        {
            // Ids already among the role's hidden fields are skipped, and each remaining id must
            // resolve to a model field or the request fails. Duplicate ids in the input produce
            // duplicate items.
            var hiddenFieldsToAdd = newHiddenFields.Where(fid => role.HiddenFields.All(hf => hf.FieldId != fid));

            var fieldsToAdd = new Collection<FieldFolderItem>();
            
            foreach (Guid hiddenField in hiddenFieldsToAdd)
            {
                var fieldToAdd = model.FindItem<Field>(hiddenField);
                if (fieldToAdd == null)
                    throw new InvalidRequestException(string.Format("Relation '{0}' has no related item '{1}' to set hidden field.", role.Name, hiddenField));
                
                fieldsToAdd.Add(new FieldFolderItem() { Field = fieldToAdd });
            }

            return fieldsToAdd;
        }

        public static IEnumerable<FieldFolderItem> GetHiddenFieldsToRemove(Role role, Guid[] newHiddenFields)
        {
            // ToArray evaluates the filter immediately, so later changes to role.HiddenFields do
            // not alter the returned set.
            return role.HiddenFields.Where(hf => !newHiddenFields.Contains(hf.FieldId)).ToArray();
        }

        public static void UpdateRecursion(Role role, bool recursive, bool includeSelf)
        {
            // When both flags are false the recursion object is dropped. Otherwise an existing
            // object is updated in place rather than replaced.
            if (!recursive && !includeSelf)
                role.Recursion = null;
            else if (role.Recursion == null)
                role.Recursion = new Recursion(recursive, includeSelf);
            else
            {
                role.Recursion.Recursive = recursive;
                role.Recursion.IncludeSelf = includeSelf;
            }
        }

        private static readonly Regex _stringValidationExpressionRegex = new Regex(
            StringValidationExpression,
            RegexOptions.Compiled);

        /// <summary>
        /// Matches any string, including the empty one, that contains no '&lt;' or '&gt;'.
        /// </summary>
        private const string StringValidationExpression = "^[^<>]*$";

    }
}
