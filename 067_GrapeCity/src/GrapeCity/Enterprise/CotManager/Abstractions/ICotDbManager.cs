using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    public interface ICotDbManager
    {
        /// <summary>
        /// Append data to an existing CoT.
        /// </summary>
        Task AppendData(Guid cotKey, RowBasedData data, long inclusiveStartRowId, bool addSortColumns);

        /// <summary>
        /// Returns the key of the new CoT with the row count before the write.
        /// </summary>
        Task<(Guid cotKey, long totalRowCountBeforeAppend)> Create(RowBasedData data, bool addSortColumns);

        /// <summary>
        /// When calling this method, it should NOT call other methods of ICotDbManager,
        /// otherwise it may corrupt the database.<para/>The method is designed for Bulk Load.<para/>
        /// The table will be created even if no columns specified.
        /// </summary>
        Task<long> Create(Guid newCotKey, RowBasedData data, bool addSortColumns);

        Task DeleteIfExists(Guid cotKey);

        /// <summary>
        /// Deletes rows after the given row id, keeping that row and earlier ones.
        /// </summary>
        Task DeleteRows(Guid cotKey, long exclusiveStartRowId);

        /// <summary>
        /// Only the listed columns are processed.
        /// </summary>
        Task RemoveNullValueMarkers(Guid cotKey, IReadOnlyList<(string columnName, CotColumnLogicalDataType dataType)> columns);
    }
}
