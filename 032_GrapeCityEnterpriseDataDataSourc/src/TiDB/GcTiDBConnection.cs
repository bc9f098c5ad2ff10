using System.Data;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DataSource.TiDB
{
    [Common.Provider.ProviderInfoAttribute(typeof(Internal.TiDBProviderInfo))]
    public class GcTiDBConnection : GcMySqlConnection, Common.Schema.IGetDatabases
    {
        /// <summary>
        /// Turns connection reset off unless the caller set it, so pooled connections keep session
        /// variables and are not reset when returned to the pool.
        /// </summary>
        protected static string OptimizConnectionString(string connectionString)
        {
            var csb = new MySqlConnectionStringBuilder(connectionString);
            // Default value of ConnectionReset is true, which will causes connection to be reset after returning connection to pool.

            // Reset connection will roll back uncommitted transactions. And, reset user defined variables(per session variables) set with SET statements to their default values.

            // Does not affect variables declared with the DECLARE statement or set with the SELECT ... INTO statement.

            // Notice: User defined variables, are session based variables, it's preserved for a given client for its duration, regardless of database changes.
            if (!csb.ContainsKey("connectionreset"))
            {
                csb.ConnectionReset = false;
            }
            return csb.ToString();
        }

        public GcTiDBConnection() : base()
        {
        }

        /// <summary>
        /// Normalized before the base constructor runs, so even the first connection opened uses
        /// the tuned pool setting.
        /// </summary>
        public GcTiDBConnection(string connectionstring) : base(OptimizConnectionString(connectionstring))
        {
        }

        public override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }
            set
            {
                // Normalized on every assignment, so the getter never hands back a string without
                // the reset setting.
                base.ConnectionString = OptimizConnectionString(value);
            }
        }

        /// <summary>
        /// Runs "show databases" on the raw connection and drops the server's system schemas, so
        /// only user databases are listed.
        /// </summary>
        public string[] GetDatabases()
        {
            List<string> dbs = new List<string>();
            // Opens the connection when needed and leaves it open afterwards.
            if (this.State != ConnectionState.Open)
                this.Open();
            var cmd = this.UnderlyingConnection.CreateCommand();
            cmd.CommandText = "show databases";
            var reader = cmd.ExecuteReader();
            using (var tab = new DataTable())
            {
                tab.Load(reader);
                foreach (var item in tab.Rows)
                {
                    dbs.Add((item as DataRow).ItemArray[0].ToString());
                }
            }
            // The comparison is exact and case-sensitive, so a system schema is dropped only when
            // the server returns it in this exact spelling.
            return dbs.Where(r => !r.Equals("mysql") && !r.Equals("INFORMATION_SCHEMA") && !r.Equals("PERFORMANCE_SCHEMA") && !r.Equals("METRICS_SCHEMA")).ToArray();
        }
    }
}
