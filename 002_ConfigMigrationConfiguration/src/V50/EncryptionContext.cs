/*
 * A single process-wide switch controls connection string encryption. When the switch is false,
 * Encode and Decode return their input unchanged; when it is true, they call the encryption
 * utilities. The GlobalSettings setter writes the switch.
 */
using GrapeCity.Enterprise.Monitor.Common.Utils;

namespace ConfigMigration.Configuration.V50
{
    public static class EncryptionContext
    {
        public static bool EnableEncryptedConnectionString;

        public static string Encode(string connectionString)
        {
            if (!EnableEncryptedConnectionString) return connectionString;
            return EncryptionUtils.Encode(connectionString);
        }

        public static string Decode(string connectionString)
        {
            if (!EnableEncryptedConnectionString) return connectionString;
            return DecryptionUtils.Decode(connectionString);
        }
    }
}
