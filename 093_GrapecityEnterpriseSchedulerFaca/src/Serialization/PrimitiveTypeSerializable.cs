/*
 * Wraps a primitive value for use as a context item. Serialize returns a new wrapper with the same
 * Value and Deserializable returns the Value; both ignore the service provider.
 */
using System;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    public class PrimitiveTypeSerializable<T>
        : IContextItemSerializable<PrimitiveTypeSerializable<T>, T>, IContextItemDeserializable<T>
          where T : IComparable, IConvertible, IComparable<T>, IEquatable<T>
    {
        public T Value { get; set; }

        public T Deserializable(IServiceProvider serviceProvider)
        {
            return Value;
        }

        public PrimitiveTypeSerializable<T> Serialize(IServiceProvider serviceProvider)
        {
            return new PrimitiveTypeSerializable<T>()
            {
                Value = Value
            };
        }

        /// <summary>
        /// The non-generic members box the typed results for callers that do not know T.
        /// </summary>
        object IContextItemDeserializable.Deserializable(IServiceProvider serviceProvider)
        {
            return Deserializable(serviceProvider);
        }

        object IContextItemSerializable.Serialize(IServiceProvider serviceProvider)
        {
            return Serialize(serviceProvider);
        }

        /// <summary>
        /// Lets a plain value be assigned directly: PrimitiveTypeSerializable&lt;int&gt; p = 5
        /// gives Value 5.
        /// </summary>
        public static implicit operator PrimitiveTypeSerializable<T>(T value){
            return new PrimitiveTypeSerializable<T>()
            {
                Value = value
            };
        }
    }
}
