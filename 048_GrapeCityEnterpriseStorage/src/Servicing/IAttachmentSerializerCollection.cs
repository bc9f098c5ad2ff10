/*
 * Registry of attachment converters per class type: each type pairs an async serializer to a
 * Stream with an async deserializer from one, and RegisteredTypes lists the registered types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IAttachmentSerializerCollection
    {
        Func<TValue, Task<Stream>> GetSerializer<TValue>() where TValue : class;
        Func<Stream, Task<TValue>> GetDeserializer<TValue>() where TValue : class;

        void Register<TValue>(Func<TValue, Task<Stream>> serializer, Func<Stream, Task<TValue>> deserializer) where TValue : class;
        IReadOnlyList<Type> RegisteredTypes { get; }
    }
}
