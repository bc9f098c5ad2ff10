// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves. KingbaseES speaks the
// PostgreSQL protocol and takes the same keywords, so this builder keeps them under the names Npgsql reads.
using System.Data.Common;

namespace Kdbndp
{
    public sealed class KdbndpConnectionStringBuilder : DbConnectionStringBuilder
    {
        public KdbndpConnectionStringBuilder()
        {
        }

        public KdbndpConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string Host
        {
            get => Get("Host");
            set => this["Host"] = value;
        }

        public int Port
        {
            get => int.TryParse(Get("Port"), out var port) ? port : 54321;
            set => this["Port"] = value;
        }

        public string Username
        {
            get => Get("Username");
            set => this["Username"] = value;
        }

        public string Password
        {
            get => Get("Password");
            set => this["Password"] = value;
        }

        public string Database
        {
            get => Get("Database");
            set => this["Database"] = value;
        }

        private string Get(string keyword)
        {
            return TryGetValue(keyword, out var value) ? System.Convert.ToString(value) : null;
        }
    }
}
