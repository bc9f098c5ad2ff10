/*
 * Holds one process-wide switch that decides whether connection strings pass through Encode and
 * Decode unchanged or are run through the shared encryption helpers.
 */
using GrapeCity.Enterprise.Monitor.Common.Utils;

namespace ConfigMigration.Configuration.V51
{
    public static class EncryptionContext
    {
        /// <summary>
        /// Starts off, so until EnableEncryptConnectionString is called both methods return their
        /// input unchanged; every caller in the process sees the same setting.
        /// </summary>
        private static bool _enableEncryptedConnectionString = false;

        public static void EnableEncryptConnectionString()
        {
            _enableEncryptedConnectionString = true;
        }

        public static void DisableEncryptConnectionString()
        {
            _enableEncryptedConnectionString = false;
        }

        /// <summary>
        /// The flag must be in the same state when a value is encoded as when it is decoded, or the
        /// result will not round-trip.
        /// </summary>
        public static string Encode(string connectionString)
        {
            if (_enableEncryptedConnectionString == false)
            {
                return connectionString;
            }
            else
            {
                return EncryptionUtils.Encode(connectionString);
            }
        }

        public static string Decode(string connectionString)
        {
            if (_enableEncryptedConnectionString == false)
            {
                return connectionString;
            }
            else
            {
                return DecryptionUtils.Decode(connectionString);
            }
        }
    }
}
