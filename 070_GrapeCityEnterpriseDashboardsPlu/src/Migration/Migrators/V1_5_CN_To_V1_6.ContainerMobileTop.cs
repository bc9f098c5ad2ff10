/*
 * Computes the mobile top position below a container's header and top tab strip by adding each
 * visible bar's height to the container's mobile layout top.
 */
using System.Security.Claims;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

/// <summary>
/// Document migrator for ver.1.5CN to ver.1.6.
/// </summary>
public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
{
  private dynamic findContainerMobileTop(dynamic container)
  {
    var containerMobileHeaderHeight = container.content.mobileLayout.top;
    if (JsonHelper.GetPropertyValue(container, "options.properties.header.visible") == true)
    {
      var value = JsonHelper.GetPropertyValue(container, "options.properties.mobile.headerHeight");
      if (value == null)
      {
        // An unset header height counts as 40; for example, top 100 with a visible header and a
        // visible top tab strip, both heights unset, gives 180.
        containerMobileHeaderHeight += 40;
      }
      else
      {
        containerMobileHeaderHeight += value;
      }
    }

    // A tab strip at the bottom adds nothing here; any other position, including an unset one,
    // counts as above the content.
    if (JsonHelper.GetPropertyValue(container, "options.properties.tabStrip.position") != "bottom" &&
        JsonHelper.GetPropertyValue(container, "options.properties.tabStrip.visible") == true)
    {
      var value = JsonHelper.GetPropertyValue(container, "options.properties.mobile.tabStripHeight");
      if (value == null)
      {
        containerMobileHeaderHeight += 40;
      }
      else
      {
        containerMobileHeaderHeight += value;
      }
    }

    return containerMobileHeaderHeight;
  }
}
