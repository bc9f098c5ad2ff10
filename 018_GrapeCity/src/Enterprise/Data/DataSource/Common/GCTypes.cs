/*
 * Keeps a static registry, filled once in the static constructor, that pairs each supported CLR
 * type with a GCType holding a number. It hands out that entry's conversion delegate and object
 * comparer by type.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common
{
  public class GCTypes
  {
    /// <summary>
    /// The getter is public and the dictionary is mutable, so entries can be added later. Add
    /// throws on a duplicate, so each type appears once.
    /// </summary>
    public static Dictionary<Type, IGCDataType> Mappings { get; private set; } = new Dictionary<Type, IGCDataType>();

    static GCTypes()
    {
      Mappings.Add(typeof(object), new GCType<object>(0));
      Mappings.Add(typeof(string), new GCType<string>(1));
      Mappings.Add(typeof(bool), new GCType<bool>(10));
      Mappings.Add(typeof(sbyte), new GCType<sbyte>(20));
      Mappings.Add(typeof(byte), new GCType<byte>(21));
      Mappings.Add(typeof(char), new GCType<char>(30));
      Mappings.Add(typeof(short), new GCType<short>(40));
      Mappings.Add(typeof(ushort), new GCType<ushort>(41));
      Mappings.Add(typeof(int), new GCType<int>(50));
      Mappings.Add(typeof(uint), new GCType<uint>(51));
      Mappings.Add(typeof(long), new GCType<long>(60));
      Mappings.Add(typeof(ulong), new GCType<ulong>(61));
      Mappings.Add(typeof(decimal), new GCType<decimal>(70));
      Mappings.Add(typeof(float), new GCType<float>(80));
      Mappings.Add(typeof(double), new GCType<double>(90));
      Mappings.Add(typeof(DateTime), new GCType<DateTime>(100));
      Mappings.Add(typeof(TimeSpan), new GCType<TimeSpan>(101));
      Mappings.Add(typeof(DateTimeOffset), new GCType<DateTimeOffset>(102));
      Mappings.Add(typeof(Guid), new GCType<Guid>(110));
      Mappings.Add(typeof(byte[]), new GCType<byte[]>(120));
    }

    public static Func<object, object> GetConverter<T>()
    {
      // Lookups use the indexer, so an unregistered type such as a nullable int throws
      // KeyNotFoundException instead of returning null.
      return Mappings[typeof(T)].EnsureChangeType;
    }

    public static Func<object, object> GetConverter(Type type)
    {
      return Mappings[type].EnsureChangeType;
    }

    public static IComparer<object> GetComparer<T>()
    {
      return Mappings[typeof(T)].ComparerWrapper;
    }

    public static IComparer<object> GetComparer(Type type)
    {
      return Mappings[type].ComparerWrapper;
    }
  }
}
