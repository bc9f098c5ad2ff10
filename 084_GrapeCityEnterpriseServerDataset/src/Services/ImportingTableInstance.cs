/*
 * A plain mutable holder that pairs a table name with a DbDataReader and exposes both through
 * IImportingTable.
 */
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class ImportingTableInstance : IImportingTable
    {
        public string TableName { get; set; }

        public DbDataReader Reader { get; set; }
    }
}
