/*
 * Holds a process-wide switch, off by default, that decides whether connection strings go through
 * the encryption helpers. With the switch off, Encode and Decode return their input unchanged;
 * with it on, they call EncryptionUtils.Encode and DecryptionUtils.Decode. The flag is a plain
 * static field, so setting it affects every later caller.
 */
using GrapeCity.Enterprise.Monitor.Common.Utils;

namespace ConfigMigration.Configuration.V60
{
    public static class EncryptionContext
    {
        public static void EnableEncryptConnectionString()
        {
            _enableEncryptedConnectionString = true;
        }

        public static void DisableEncryptConnectionString()
        {
            _enableEncryptedConnectionString = false;
        }

        public static string Encode(string connectionString)
        {
            if (_enableEncryptedConnectionString == false)
            {
                return connectionString;
            }

            return EncryptionUtils.Encode(connectionString);
        }

        public static string Decode(string connectionString)
        {
            if (_enableEncryptedConnectionString == false)
            {
                return connectionString;
            }

            return DecryptionUtils.Decode(connectionString);
        }

        static bool _enableEncryptedConnectionString = default;
    }
}
