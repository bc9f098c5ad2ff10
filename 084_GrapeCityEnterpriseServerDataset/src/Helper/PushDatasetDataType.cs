/*
 * Names the five column type strings for push datasets.
 */
namespace Grapecity.Enterprise.Server.Dataset.Helper
{
    internal static class PushDatasetDataType
    {
        /// <summary>
        /// A single Number type is used, with no split between integer and floating point.
        /// </summary>
        public const string Number = "Number";

        public const string String = "String";

        public const string DateTime = "DateTime";

        /// <summary>
        /// Date is a separate type from DateTime.
        /// </summary>
        public const string Date = "Date";

        public const string Boolean = "Boolean";
    }
}
