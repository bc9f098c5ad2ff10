/*
 * Wraps the System.Data.SQLite connection for the shared data-source layer. It builds inner SQLite
 * connections, hands out GcSqliteCommand wrappers bound to itself, and routes unified schema
 * requests to SQLiteSchemaUnifier. It can also check whether the database file named in the
 * connection string exists on disk.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.SQLite.Internal;
using System.Data.SQLite;
using System.Data.Common;
using System.Data;
using System.IO;

namespace GrapeCity.Enterprise.Data.DataSource.SQLite
{
    [ProviderInfoAttribute(typeof(SqliteProviderInfo))]
    public class GcSqliteConnection : DbConnectionWrap<SQLiteConnection, SQLiteCommand, SQLiteParameter>, IGetUnifiedSchema, IDatabaseExists
    {
        #region Constructor

        public GcSqliteConnection() : base()
        {
        }

        public GcSqliteConnection(string connectionString) : base(connectionString)
        {
        }

        #endregion

        #region Inner

        protected override DbCommandWrap<SQLiteConnection, SQLiteCommand, SQLiteParameter> CreateDbCommandWrap() => new GcSqliteCommand(this);

        protected override SQLiteConnection CreateInnerConnection() => new SQLiteConnection();

        protected override SQLiteConnection CreateInnerConnection(string connectionString) => new SQLiteConnection(connectionString);
        #endregion

        #region GetSchema

        /// <summary>
        /// Both shorter overloads funnel into the three-argument one. With no collection name the
        /// "tables" collection is used, and with no restrictions null is passed on.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema() => (this as IGetUnifiedSchema).GetSchema("tables");

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => (this as IGetUnifiedSchema).GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => new SQLiteSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);

        #endregion

        #region DatabaseExists

        /// <summary>
        /// Calling this closes the connection first if it is open, so a caller that still needs it
        /// must reopen it afterwards.
        /// </summary>
        public bool Exists()
        {
            if (this.State == ConnectionState.Open)
                this.Close();

            var dataSource = new SQLiteConnectionStringBuilder(this.ConnectionString)?.DataSource;
            // A relative data source is resolved against the process's current directory. An empty
            // data source returns false without touching the file system.
            var db = string.IsNullOrEmpty(dataSource) ? null : Path.GetFullPath(dataSource);
            return db == null ? false : File.Exists(db);
        }

        #endregion

    }
}
