/*
 * Declares the query contract over dataset documents, each identified by a string id. Every Query
 * overload returns nothing: the caller supplies a callback, and the result reaches it as an
 * IDataReader. The other members list entry metadata, look up one entry, check execute permission
 * and expose a settable row cap.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IAnalysisService
    {
        void Query(string datasetDocumentId, RawModel rawQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extensionInfo = null);

        void Query(string datasetDocumentId, PivotModel pivotQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extentionInfo = null);

        /// <summary>
        /// Unlike the raw and pivot overloads, this one takes no global filter, and its callback
        /// receives a string along with the reader.
        /// </summary>
        void Query(string datasetDocumentId, AggregationModel queryModel, Action<string, IDataReader> consumeAction, ExtensionInfo extentionInfo = null);

        IReadOnlyList<ICOTEntryMeta> ListEntries();

        ICOTEntryMeta GetEntryMeta(string datasetDocumentId);

        IReadOnlyList<string> ValidateExecutePermission(string datasetDocumentId);

        long MaxQueryDataRows { get; set; }
    }
}
