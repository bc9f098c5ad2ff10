/*
 * Declares the same query shape as the dataset service, but for data model documents. Callers can
 * list model metadata, load a model's content by id, and run raw, pivot or aggregation queries.
 * Each query hands its result to a caller-supplied callback as an IDataReader rather than
 * returning it.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IDirectQueryService
    {
        IEnumerable<IModelMeta> ListModels();

        IModel GetModelContent(string dataModelDocumentId);

        void Query(string dataModelDocumentId, RawModel rawQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extensionInfo = null);

        void Query(string dataModelDocumentId, PivotModel pivotQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extentionInfo = null);

        /// <summary>
        /// Like the dataset aggregation overload, this one takes no global filter, and its callback
        /// also gets a string with the reader.
        /// </summary>
        void Query(string dataModelDocumentId, AggregationModel queryModel, Action<string, IDataReader> consumeAction, ExtensionInfo extentionInfo = null);
    }
}
