/*
 * Creates a command with its text already set on the given connection; the caller owns the command
 * and disposes it.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.CotManager.Internal
{
    internal static class DbConnectionExtensions
    {
        public static DbCommand CreateCommand(this DbConnection connection, string commandText)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = commandText;

            return cmd;
        }
    }
}
