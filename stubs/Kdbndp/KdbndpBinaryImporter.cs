// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves: binary COPY, handed on
// to Npgsql's importer.
using System;
using KdbndpTypes;
using Npgsql;

namespace Kdbndp
{
    public sealed class KdbndpBinaryImporter : IDisposable
    {
        private readonly NpgsqlBinaryImporter _importer;

        internal KdbndpBinaryImporter(NpgsqlBinaryImporter importer)
        {
            _importer = importer;
        }

        public void StartRow() => _importer.StartRow();

        public void Write<T>(T value, KdbndpDbType type) => _importer.Write(value, (NpgsqlTypes.NpgsqlDbType)type);

        public void WriteNull() => _importer.WriteNull();

        public ulong Complete() => _importer.Complete();

        public void Dispose() => _importer.Dispose();
    }
}
