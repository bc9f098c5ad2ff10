using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common
{
  /// <summary>
  /// A process-wide registry linking CLR types to their converter and comparer.
  /// </summary>
  public class LanviVanTypes
  {
    /// <summary>
    /// The dictionary is public and mutable, so it can be changed at runtime. A plain Dictionary
    /// does not guard concurrent writes against reads.
    /// </summary>
    public static Dictionary<Type, DravoLiaDataType> Mappings { get; private set; } = new Dictionary<Type, DravoLiaDataType>();

    static LanviVanTypes()
    {
      // The number passed to each entry is specific to its type, and numbers are grouped by type
      // family with gaps left between groups.
      Mappings.Add(typeof(object), new LanviVanType<object>(0));
      Mappings.Add(typeof(string), new LanviVanType<string>(1));
      Mappings.Add(typeof(bool), new LanviVanType<bool>(10));
      Mappings.Add(typeof(sbyte), new LanviVanType<sbyte>(20));
      Mappings.Add(typeof(byte), new LanviVanType<byte>(21));
      Mappings.Add(typeof(char), new LanviVanType<char>(30));
      Mappings.Add(typeof(short), new LanviVanType<short>(40));
      Mappings.Add(typeof(ushort), new LanviVanType<ushort>(41));
      Mappings.Add(typeof(int), new LanviVanType<int>(50));
      Mappings.Add(typeof(uint), new LanviVanType<uint>(51));
      Mappings.Add(typeof(long), new LanviVanType<long>(60));
      Mappings.Add(typeof(ulong), new LanviVanType<ulong>(61));
      Mappings.Add(typeof(decimal), new LanviVanType<decimal>(70));
      Mappings.Add(typeof(float), new LanviVanType<float>(80));
      Mappings.Add(typeof(double), new LanviVanType<double>(90));
      Mappings.Add(typeof(DateTime), new LanviVanType<DateTime>(100));
      Mappings.Add(typeof(TimeSpan), new LanviVanType<TimeSpan>(101));
      Mappings.Add(typeof(DateTimeOffset), new LanviVanType<DateTimeOffset>(102));
      Mappings.Add(typeof(Guid), new LanviVanType<Guid>(110));
      Mappings.Add(typeof(byte[]), new LanviVanType<byte[]>(120));
    }

    /// <summary>
    /// Unregistered types, including nullable ones such as int?, throw KeyNotFoundException.
    /// </summary>
    public static Func<object, object> GetConverter<T>()
    {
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
