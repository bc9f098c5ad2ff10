/*
 * Maps a query type to an ADO.NET command type: StoredProcedure maps to StoredProcedure, and every
 * other query type maps to Text.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal static class Extensions
    {
        internal static System.Data.CommandType ToDBCommandType(this QueryType queryType)
        {
            return queryType == QueryType.StoredProcedure ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text;
        }
    }
}
