/*
 * Sort direction for the default document order: ascending (0) or descending (1).
 */
namespace Belrovan.Server.ViewData.Models
{
    public enum DefaultDocumentSortType
    {
        ASC, DESC
    }
}
