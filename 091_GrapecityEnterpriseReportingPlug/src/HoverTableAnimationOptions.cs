/*
 * Bundles an enabled flag, false by default, with two color strings left null.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class HoverTableAnimationOptions {
  
  public bool enabled { get; set; } = false;

  public string backgroundColor { get; set; }

  public string textColor { get; set; }
}
