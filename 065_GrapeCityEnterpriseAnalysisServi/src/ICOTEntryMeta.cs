/*
 * Metadata of one COT entry: document id and title, status, columns, creation and update times,
 * readability, row count, and the data and code of its last error.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICOTEntryMeta
    {
        string DatasetDocumentId { get; }
        string DatasetDocumentTitle { get; }
        COTEntryStatus EntryStatus { get; }
        IReadOnlyList<ICOTEntryColumn> Columns { get; }
        System.DateTime Created { get; }
        System.DateTime LastUpdated { get; }
        bool CanRead { get; }
        long RowCount { get; }
        string LastErrorData { get; }
        int LastErrorCode { get; }
    }
}
