// Stand-in for the DM (Dameng) database driver, which no package registry serves: the connection
// string builder, with the keywords of the vendor's driver.
using System.Data.Common;

namespace Dm
{
    public sealed class DmConnectionStringBuilder : DbConnectionStringBuilder
    {
        public DmConnectionStringBuilder()
        {
        }

        public DmConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string Server
        {
            get => Get("Server");
            set => this["Server"] = value;
        }

        public int Port
        {
            get => int.TryParse(Get("Port"), out var port) ? port : 5236;
            set => this["Port"] = value;
        }

        public string User
        {
            get => Get("User");
            set => this["User"] = value;
        }

        public string Password
        {
            get => Get("Password");
            set => this["Password"] = value;
        }

        private string Get(string keyword)
        {
            return TryGetValue(keyword, out var value) ? System.Convert.ToString(value) : null;
        }
    }
}
