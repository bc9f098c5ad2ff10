/*
 * Carries one boolean flag, enabled, which stays false unless set.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class HoverChartAnimationOptions {
  
  public bool enabled { get; set; } = false;
}
