/*
 * Rewrites each scenario that sits inside a container so its layout is measured from the
 * container's top-left and shrunk by the document's margin size. The margin is read once, then
 * every scenario with a containerId is rescaled in place using the container found by
 * findContainer and findContainerTop.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        public void ConvertContainer(dynamic doc)
        {
            dynamic marginSize = this.getMarginSize(doc);
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                dynamic containerId = scenario.content.containerId;
                dynamic layout = scenario.content.layout;
                if (containerId != null)
                {
                    dynamic container = this.findContainer(doc, containerId);
                    decimal left = container.content.layout.left;
                    decimal containerTop = this.findContainerTop(container);
                    // Height runs from the container's effective top, which findContainerTop
                    // returns, down to its bottom edge.
                    decimal height = container.content.layout.height + container.content.layout.top - containerTop;
                    decimal width = container.content.layout.width;
                    // 由于Canvas放在ScrollablePanel中，转换时仅需要考虑画布边距即可
                    Console.WriteLine("{0} {1} {2} {3} {4}", layout.left, left, width, marginSize, (layout.left - left) * (width - marginSize) / width);
                    // Example: layout.left 150, container left 100, width 500 and margin 20 give
                    // 50 * 480 / 500 = 48.0000, and the "f4" string round-trip keeps four
                    // decimals.
                    layout.left = Convert.ToDecimal(((layout.left - left) * (width - marginSize) / width).ToString("f4"));
                    layout.top = Convert.ToDecimal(((layout.top - containerTop) * (height - marginSize) / height).ToString("f4"));
                    layout.width = Convert.ToDecimal((layout.width * (width - marginSize) / width).ToString("f4"));
                    layout.height = Convert.ToDecimal((layout.height * (height - marginSize) / height).ToString("f4"));
                }
                // Scenarios without a containerId get their layout back unchanged.
                scenario.content.layout = layout;
            }));
        }
    }
}
