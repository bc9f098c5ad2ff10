/*
 * Name-based lookups over semantic model definitions: an entity's attributes and their variations,
 * and any list of fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;


namespace SemanticModelDataProvider.Extensions
{
    /// <summary>
    /// 实体的扩展方法
    /// </summary>
    internal static class EntityExtension
    {
        /// <summary>
        /// 通过名称获取属性引用
        /// </summary>
        /// <param name="entity">实体</param>
        /// <param name="attributeName">属性名称</param>
        /// <returns>属性引用</returns>
        internal static AttributeReference GetAttributeReferenceByName(this Entity entity, string attributeName)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // An empty name is rejected with the same exception as a null one.
            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException(nameof(attributeName));
            }

            // Attributes are scanned in order, and each one's variations are checked right after
            // its own name, so the first match wins. A variation of an earlier attribute therefore
            // beats a later attribute with the same name.
            foreach (var attribute in entity.Attributes)
            {
                if (attribute.Name == attributeName)
                {
                    return new AttributeReference(attribute);
                }

                foreach (var variation in attribute.Variations)
                {
                    if (variation.Name == attributeName)
                    {
                        return new AttributeReference(variation);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The role or attribute of that exact name, or null.
        /// </summary>
        internal static T Find<T>(this IList<T> fields, string name) where T : Field
        {
            // Uses case-sensitive string equality and returns the first of any duplicates.
            return fields.FirstOrDefault(field => field.Name == name);
        }
    }
}
