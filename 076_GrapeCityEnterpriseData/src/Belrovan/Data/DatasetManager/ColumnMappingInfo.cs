/*
 * Holds a column's original name together with the name to display for it.
 */
namespace Belrovan.Data.DatasetManager {
    public class ColumnMappingInfo {
        public string ColumnOriginalName { get; set; }
        public string ColumnDisplayName { get; set; }
    }
}
