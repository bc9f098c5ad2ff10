/*
 * Builds a local entity from an entity by copying its Id and Binding and mapping each attribute,
 * in order, to a new local attribute with the same Name, Binding and CLR type name.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    /// <summary>
    /// IEntity扩展。
    /// </summary>
    public static class IEntityExtension
    {
        /// <summary>
        /// 转换为LocalEntity。
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static ILocalEntity ConvertToLocalEntity(this IEntity entity)
        {
            // A new list holds the copies, so the result does not share the source's attribute
            // collection.
            List<ILocalAttribute> localAttributes = new List<ILocalAttribute>();
            // Enumerating a null Attributes collection throws.
            foreach (IAttribute attribute in entity.Attributes)
            {
                localAttributes.Add(new LocalAttributeImpl()
                {
                    Name = attribute.Name,
                    Binding = attribute.Binding,
                    CLRDataTypeName = attribute.CLRDataTypeName
                });
            }
            return new LocalEntityImpl()
            {
                Id = entity.Id,
                Binding = entity.Binding,
                Attributes = localAttributes,
            };
        }
    }
}
