/*
 * Pairs an alignment string, null by default, with a flag defaulting to false.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class PageViewOptions {

  public string horizontalAlignment { get; set; }

  public bool withoutPaperView { get; set; } = false;

}
