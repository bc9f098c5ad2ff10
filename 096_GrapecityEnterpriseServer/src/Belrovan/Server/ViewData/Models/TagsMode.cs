/*
 * Display mode for tags: a flat List (0) or a TreeView (1).
 */
namespace Belrovan.Server.ViewData.Models
{
    public enum TagsMode
    {
        List, TreeView
    }
}
