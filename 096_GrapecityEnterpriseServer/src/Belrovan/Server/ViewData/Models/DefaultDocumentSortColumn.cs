/*
 * Columns a document list can be sorted on by default; Name is value 0 and the default.
 */
namespace Belrovan.Server.ViewData.Models
{
    public enum DefaultDocumentSortColumn
    {
        Name, Modified, Created, Type
    }
}
