/*
 * Storage row that grants a named permission on one document to one role; all three columns are
 * marked Required and Index.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    public class DocumentCustomPermission
    {
        [Index(false)][Required] public string DocumentId { get; set; }
        [Index(false)][Required] public string Role { get; set; }
        [Index(false)][Required] public string Permission { get; set; }
    }
}
