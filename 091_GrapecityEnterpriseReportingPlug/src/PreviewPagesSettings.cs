/*
 * Holds an Enabled flag, false by default, and a Count starting at zero.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class PreviewPagesSettings
{
  public bool Enabled { get; set; } = false;

  public int Count { get; set; }
}
