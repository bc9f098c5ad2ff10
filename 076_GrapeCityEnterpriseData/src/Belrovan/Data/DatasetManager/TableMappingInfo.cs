/*
 * Pairs a table's original and display names with mappings for its columns.
 */
using System.Collections.Generic;

namespace Belrovan.Data.DatasetManager {
    public class TableMappingInfo {
        public string TableOriginalName { get; set; }
        public string TableDisplayName { get; set; }
        /// <summary>
        /// Starts null because nothing here creates the list.
        /// </summary>
        public List<ColumnMappingInfo> Columns { get; set; }
    }
}
