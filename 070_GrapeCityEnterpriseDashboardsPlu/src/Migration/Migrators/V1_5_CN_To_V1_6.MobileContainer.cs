/*
 * Moves each contained scenario's mobile layout into its container's coordinates and shrinks it by
 * the document's margin. Every scenario with a container id, on a page not in mobile auto layout,
 * is offset by the container's mobile left and top, then scaled by (size − margin) / size on each
 * axis. Results are rounded to four decimals.
 */
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        public void ConvertMobileContainer(dynamic doc)
        {
            // The margin is read once and applied to every scenario.
            var marginSize = getMarginSize(doc);
            MigratorHelpers.IterateScenarios(doc, (Action<dynamic>)(scenario =>
            {
                var containerId = scenario.content.containerId;
                var mobileLayout = scenario.content.mobileLayout;
                if (containerId != null)
                {
                    // Scenarios on pages in mobile auto layout keep their layout unchanged.
                    if (isPageInMobileAutoLayout(doc, scenario.pageId) == false)
                    {
                        var container = findContainer(doc, containerId);
                        decimal left = container.content.mobileLayout.left;
                        decimal top = findContainerMobileTop(container);
                        // Height runs from the container's mobile top down to the bottom of its
                        // mobile layout (top + height).
                        decimal height = (container.content.mobileLayout.height + container.content.mobileLayout.top) - top;
                        decimal width = container.content.mobileLayout.width;
                        // Example: left 50, container left 10, width 100, margin 20 gives (50 −
                        // 10) × 80 / 100 = 32.
                        mobileLayout.left = Convert.ToDecimal(((mobileLayout.left - left) * (width - marginSize) / width).ToString("f4"));
                        mobileLayout.top = Convert.ToDecimal(((mobileLayout.top - top) * (height - marginSize) / height).ToString("f4"));
                        mobileLayout.width = Convert.ToDecimal((mobileLayout.width * (width - marginSize) / width).ToString("f4"));
                        mobileLayout.height = Convert.ToDecimal((mobileLayout.height * (height - marginSize) / height).ToString("f4"));
                    }
                }
                // Scenarios left unchanged get the same layout object written back.
                scenario.content.mobileLayout = mobileLayout;
            }));
        }
    }
}
