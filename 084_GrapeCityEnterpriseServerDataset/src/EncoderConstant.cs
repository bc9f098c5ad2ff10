/*
 * Holds the column type names, nested under DbType, for boolean, int, long, real, double, text and
 * datetime.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class EncoderConstant
    {
        public static class DbType
        {
            public const string BOOLEAN = "bool";

            public const string INT = "int";

            public const string LONG = "long";

            public const string REAL = "real";

            public const string DOUBLE = "double";

            /// <summary>
            /// The constant is named VARCHAR but its value is "text", so name and value differ.
            /// </summary>
            public const string VARCHAR = "text";

            public const string DATETIME = "datetime";
        }
    }
}
