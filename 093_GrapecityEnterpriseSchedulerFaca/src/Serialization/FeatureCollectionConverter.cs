/*
 * Reads and writes feature collections as JSON with Json.NET. On read, each array element's Key
 * names a feature type by assembly-qualified name and its Value holds the feature. The name is
 * resolved against loaded assemblies, and the value is converted to that type and stored under it.
 * A name that resolves to no type gets a generated empty placeholder type as its key and an
 * UnknownFeature holding the raw value, so the entry is kept. Writing goes straight through a
 * private serializer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    internal class FeatureCollectionConverter : JsonConverter
    {
        readonly JsonSerializer _defaultSerializer;

        static ConcurrentDictionary<string, Type> _findTypeCache = new ConcurrentDictionary<string, Type>();

        public FeatureCollectionConverter()
        {
            // These settings apply regardless of the caller's: nulls and default values are left
            // out, unknown members are ignored and type names are never written.
            _defaultSerializer = JsonSerializer.Create(new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                TypeNameHandling = TypeNameHandling.None,
            });
        }

        readonly Type targetType = typeof(IFeatureCollection);

        public override bool CanConvert(Type objectType)
        {
            return targetType.IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JArray jsonData = _defaultSerializer.Deserialize<JArray>(reader);
            var collection = new FeatureCollection();

            // A JSON null gives an empty collection rather than null.
            if (jsonData == null)
                return collection;

            foreach (var jtoken in jsonData)
            {
                var type = jtoken.Value<string>("Key");
                // Entries without a Key string or a Value property are skipped silently.
                if (string.IsNullOrEmpty(type) || jtoken["Value"] == null)
                    continue;

                Type providerType = FindType(type);

                object feature;
                if (providerType == null)
                {
                    try
                    {
                        // The prefix is the type name before the first comma, with its
                        // dot-separated parts joined by underscores. "A.B.C, D" gives "A_B_C", so
                        // the placeholder is UnknownType_A_B_C, shared by every unresolved name
                        // with that prefix.
                        var prefix = string.Join('_', type.Split(',', StringSplitOptions.RemoveEmptyEntries).First().Split('.', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()));
                        providerType = MyTypeBuilder.GenerateUnknownType(prefix);
                    }
                    catch
                    {
                        continue;
                    }
                    feature = new UnknownFeature()
                    {
                        Type = type,
                        Value = jtoken["Value"]
                    };
                }
                else
                {
                    try
                    {
                        // Uses ToObject's own default serializer rather than _defaultSerializer; a
                        // value that fails to convert is dropped without a report.
                        feature = jtoken["Value"].ToObject(providerType);
                    }
                    catch
                    {
                        continue;
                    }
                }
                if (providerType != null && feature != null)
                {
                    collection.Set(providerType, feature);
                }
            }
            return collection;
        }

        /// <summary>
        /// Scans every type of every non-dynamic loaded assembly for an exact AssemblyQualifiedName
        /// match, passing over assemblies whose types fail to load. Generated placeholder types
        /// live in a dynamic assembly and so are never matched. A miss is cached as null too, so
        /// that name is not looked up again.
        /// </summary>
        private static Type FindType(string fullName)
            => _findTypeCache.GetOrAdd(fullName, typeFullName =>
               AppDomain.CurrentDomain
                   .GetAssemblies()
                   .Where(a => !a.IsDynamic)
                   .SelectMany(a =>
                   {
                       try
                       {
                           return a.GetTypes();
                       }
                       catch (ReflectionTypeLoadException)
                       {
                           return new Type[0];
                       }
                   }).FirstOrDefault(t => t.AssemblyQualifiedName.Equals(typeFullName))
            );

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            _defaultSerializer.Serialize(writer, value);
        }

        static class MyTypeBuilder
        {
            /// <summary>
            /// A single run-only dynamic assembly with a random name holds all placeholder types.
            /// </summary>
            private static AssemblyBuilder assemblyBuilder =
            AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("DynamicAssembly_" + Guid.NewGuid().ToString()), AssemblyBuilderAccess.Run);
            private static ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            private static ConcurrentDictionary<string, Type> _typeCache = new ConcurrentDictionary<string, Type>();

            public static Type GenerateUnknownType(string name)
            {
                // Caching by name means each placeholder type is defined only once in the module.
                return _typeCache.GetOrAdd(name, s =>
                {
                    var builder = GetTypeBuilder(s);
                    // FamANDAssem (2) ORed with Family (4) gives 6, the value of
                    // MethodAttributes.Public, so the default constructor is public.
                    builder.DefineDefaultConstructor(
                                          MethodAttributes.FamANDAssem |
                                          MethodAttributes.Family |
                                          MethodAttributes.SpecialName |
                                          MethodAttributes.RTSpecialName
                                       );
                    return builder.CreateType();
                });
            }

            private static TypeBuilder GetTypeBuilder(string name)
            {
                // A null parent makes the type derive directly from Object.
                return moduleBuilder.DefineType("UnknownType_" + name, TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit, null);
            }
        }
    }
}
