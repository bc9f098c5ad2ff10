/*
 * Static entry point for converting a ColumnOrientedTable to and from bytes or streams. The static
 * constructor runs before any member is first used and configures MessagePack globally. Serialize
 * always goes through CotSerializerImpl. Deserialize instead chooses its reader from
 * serializeType, so the caller must supply that marker alongside the data.
 */
using MessagePack.Resolvers;
using MessagePack.Formatters;
using MessagePack;
using System.IO;
using Belrovan.Data.Abstraction.Impl;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    public class COTSerializer
    {
        static COTSerializer()
        {
            // RegisterAndSetAsDefault replaces the process-wide MessagePack default resolver, so
            // every MessagePack call in the process is affected. The DBNull formatter is consulted
            // before the typeless contractless resolver.
            CompositeResolver.RegisterAndSetAsDefault(new IMessagePackFormatter[] { MessagePackDBNullFormatter.Instance }, new IFormatterResolver[] { TypelessContractlessStandardResolver.Instance });
        }

        public static byte[] Serialize(ColumnOrientedTable cot)
        {
            var serializer = new CotSerializerImpl();
            return serializer.Serialize(cot);
        }

        public static void Serialize(Stream outputStream, ColumnOrientedTable cot)
        {
            var serializer = new CotSerializerImpl();
            serializer.Serialize(outputStream, cot);
        }

        public static ColumnOrientedTable Deserialize(byte[] bytes,int? serializeType)
        {
            // Both null and 0 select plain MessagePack. Every other value, negatives included,
            // goes to CotDeserializerImpl.
            if (!serializeType.HasValue || serializeType.Value == 0)
            {
                return MessagePackSerializer.Deserialize<ColumnOrientedTable>(bytes);
            }
            else
            {
                var deserializer = new CotDeserializerImpl();
                return deserializer.Deserialize(bytes);
            }
        }

        public static ColumnOrientedTable Deserialize(Stream stream, int? serializeType)
        {
            // Same selection rule as the byte-array overload.
            if (!serializeType.HasValue || serializeType.Value == 0)
            {
                return MessagePackSerializer.Deserialize<ColumnOrientedTable>(stream);
            }
            else
            {
                var deserializer = new CotDeserializerImpl();
                return deserializer.Deserialize(stream);
            }
        }
    }
}
