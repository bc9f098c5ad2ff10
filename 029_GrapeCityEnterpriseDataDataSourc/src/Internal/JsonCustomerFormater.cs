/*
 * Builds a node label from a name and an index: "items" and 2 give "items_2", and a null or empty
 * name gives just "2".
 */
namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class JsonCustomerFormater
    {
        public static string FormatNodeName(string nodeName, int idx)
        {
            if (!string.IsNullOrEmpty(nodeName))
            {
                return string.Format("{0}_{1}", nodeName, idx);
            }

            return string.Format("{0}", idx);
        }
    }
}
