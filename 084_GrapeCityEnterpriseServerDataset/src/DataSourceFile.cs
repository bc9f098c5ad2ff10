/*
 * Holds a stored data source file's id, file name and content type.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    internal class DataSourceFile
    {
        public string DocId { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }
}
