/*
 * Adds a string extension that decodes a connection string through DataProtector.TextDecode.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class EncodeDecodeExtension
    {
        public static string TryDecode(this string connectionString)
        {
            if (connectionString == null)
            {
                return null;
            }

            try
            {
                return Grapecity.Enterprise.Server.Utils.DataProtector.TextDecode(connectionString);
            }
            catch
            {
                // Any exception from decoding returns the input unchanged, so plain text passes
                // through.
                return connectionString;
            }
        }
    }
}
