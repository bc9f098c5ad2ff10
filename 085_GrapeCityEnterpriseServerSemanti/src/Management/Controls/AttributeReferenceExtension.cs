/*
 * Tells whether an attribute reference still points at live model objects, answering false rather
 * than throwing when a link is broken.
 */
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Controls
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "AttributeReferenceExtension.cs")]
    internal static class AttributeReferenceExtension
    {
        public static bool IsActual(this AttributeReference attributeReference)
        {
            if (attributeReference == null || attributeReference.Entity == null)
            {
                return false;
            }
            // Every role along the path must exist and still lead to an entity; an empty path
            // passes this check.
            if (attributeReference.Path.Any(rolePath => rolePath.Role == null || rolePath.Role.RelatedEntity == null))
            {
                return false;
            }
            if (attributeReference.Attribute == null || attributeReference.Attribute.Entity == null)
            {
                return false;
            }
            // If VariationOf is set, that base attribute must still have an entity; when it is
            // null the reference counts as actual.
            Attribute var = attributeReference.Attribute.VariationOf;
            return var == null || var.Entity != null;
        }
    }
}
