namespace Grapecity.Enterprise.Server.Areas.System.Model;

///<summary>
/// Export model.
/// </summary>
public class ExportModel
{
    /// <summary>
    /// Export section.
    /// </summary>
    public ExportItemModel Items { get; set; }
}

///<summary>
/// Export items.
/// </summary>
public class ExportItemModel
{
    /// <summary>
    /// Documents.
    /// </summary>
    public string[] Documents { get; set; }
}
