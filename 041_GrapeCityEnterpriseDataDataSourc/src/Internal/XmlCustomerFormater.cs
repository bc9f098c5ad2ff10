/*
 * Builds suffixed names for repeated nodes: FormatNodeName("item", 2) gives "item_2" and
 * FormatXPath("/a/b", 2) gives "/a/b[2]".
 */
namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    internal class XmlCustomerFormater
    {
        public static string FormatNodeName(string nodeName, int idx)
        {
            return string.Format("{0}_{1}", nodeName, idx);
        }

        public static string FormatXPath(string xpath, int idx)
        {
            return string.Format("{0}[{1}]", xpath, idx);
        }
    }
}
