/*
 * Carries a single enabled flag that defaults to false until assigned.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class LoadChartAnimationOptions {
  public bool enabled { get; set; } = false;
}
