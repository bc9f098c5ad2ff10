using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.Analysis.Modeling.Validation;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Look-ups over the model and the model's validation and serialization.
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// The items, or nothing for null.
        /// </summary>
        public static IEnumerable<T> SafeEnumerate<T>(this IEnumerable<T> items)
        {
            return items ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Entities, their attributes, relations and security filters.
        /// </summary>
        public static IEnumerable<IModelItem> EnumerateAllItems(this IModel model)
        {
            foreach (var entity in model.Entities.SafeEnumerate())
            {
                yield return entity;
                foreach (var attribute in entity.Attributes.SafeEnumerate())
                {
                    yield return attribute;
                }
            }
            foreach (var relation in model.Relations.SafeEnumerate())
            {
                yield return relation;
            }
            foreach (var filter in model.SecurityFilters.SafeEnumerate())
            {
                yield return filter;
            }
        }

        public static IAttribute FindAttribute(this IModel model, string attributeId)
        {
            return model.Entities.SafeEnumerate().SelectMany(e => e.Attributes.SafeEnumerate()).FirstOrDefault(a => a.Id == attributeId);
        }

        public static IEntity FindEntityByName(this IModel model, string name)
        {
            return model.Entities.SafeEnumerate().FirstOrDefault(e => e.Name == name);
        }

        public static IAttribute FindAttributeByBinding(this IEntity entity, string binding)
        {
            return entity.Attributes.SafeEnumerate().FirstOrDefault(a => a.Binding == binding);
        }

        /// <summary>
        /// The entity of the relation's source attributes.
        /// </summary>
        public static IEntity GetSourceEntity(this IRelation relation)
        {
            return relation.Sources.First().OwnerEntity;
        }

        /// <summary>
        /// The entity of the relation's target attributes.
        /// </summary>
        public static IEntity GetTargetEntity(this IRelation relation)
        {
            return relation.Targets.First().OwnerEntity;
        }

        public static IEntity SourceEntity(this IRelation relation) => relation.GetSourceEntity();

        public static IEntity TargetEntity(this IRelation relation) => relation.GetTargetEntity();

        /// <summary>
        /// Throws IntegrityValidationException at the first fault of the model.
        /// </summary>
        public static void ValidateIntegrity(this IDataAnalysisModel dataAnalysisModel)
        {
            if (dataAnalysisModel == null)
            {
                throw new IntegrityValidationException(ErrorCodes.DataAnalysisModelNull);
            }
            IntegrityValidatorFactory.Instance.Validate(dataAnalysisModel);
        }

        public static string SerializeToJson(this IDataAnalysisModel dataAnalysisModel)
        {
            return DataAnalysisModelSerializer.Serialize(dataAnalysisModel);
        }

        public static JObject ToJObject(this IDataAnalysisModel dataAnalysisModel, bool needValidate = false)
        {
            return DataAnalysisModelSerializer.ToJObject(dataAnalysisModel, needValidate);
        }

        /// <summary>
        /// A copy of the model whose referenced data source is replaced by the embedded source that
        /// resolve gives for it; a model without one is returned as it is.
        /// </summary>
        public static IDataAnalysisModel ParseReferencedDataSource(this IDataAnalysisModel dataAnalysisModel, Func<IReferencedDatasource, IEmbeddedDataSource> resolve)
        {
            if (dataAnalysisModel?.DataSource is not IReferencedDatasource referenced)
            {
                return dataAnalysisModel;
            }
            var copy = (Internal.DataAnalysisModel)DataAnalysisModelSerializer.DeepClone(dataAnalysisModel);
            copy.DataSource = resolve(referenced);
            return copy;
        }
    }
}
