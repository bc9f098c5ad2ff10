/*
 * Writes DBNull as MessagePack nil and reads it back as DBNull.Value. A single instance is
 * registered by COTSerializer.
 */
using MessagePack;
using MessagePack.Formatters;
using System;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    public class MessagePackDBNullFormatter : IMessagePackFormatter<DBNull>
    {
        public static MessagePackDBNullFormatter Instance = new MessagePackDBNullFormatter();
        private MessagePackDBNullFormatter() { }

        public int Serialize(ref byte[] bytes, int offset, DBNull value, IFormatterResolver formatterResolver) => MessagePackBinary.WriteNil(ref bytes, offset);

        public DBNull Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // The input byte is never inspected; a one-byte nil is assumed, so readSize is fixed
            // at 1.
            readSize = 1;
            return DBNull.Value;
        }
    }
}
