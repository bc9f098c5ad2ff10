/*
 * Derives MonetDB schema, table and column names from model ids.
 */
using System.Buffers;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal class MonetDbNamePatcher
    {
        public string PatchColumnName(IAttribute attribute) => attribute.Id;
        public string PatchTableName(IEntity entity) => entity.Id;

        /// <summary>
        /// A non-empty FixedModelDocumentId wins over ModelDocumentId; a null or empty one falls
        /// back.
        /// </summary>
        public string PatchSchemaName(ModelId modelId)
        {
            if (!string.IsNullOrEmpty(modelId.FixedModelDocumentId))
            {
                return modelId.FixedModelDocumentId;
            }

            return modelId.ModelDocumentId;
        }
    }
}
