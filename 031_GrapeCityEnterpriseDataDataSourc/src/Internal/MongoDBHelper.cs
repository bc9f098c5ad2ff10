namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
  using System;
  using System.Globalization;
  using GrapeCity.Data.DataSource.Common.Abstraction;
  using global::MongoDB.Bson;

  /// <summary>
  /// Helper for MongoDB
  /// </summary>
  internal static class MongoDBHelper
  {
    /// <summary>
    /// Prefix on query text that marks it as a native MongoDB query rather than SQL; kept as a
    /// constant so every check compares the same text.
    /// </summary>
    public const string NativeQueryPrefix = "native:";

    /// <summary>
    /// Parse bson value to .NET value
    /// </summary>
    /// <param name="value">bson value</param>
    /// <returns>.NET value</returns>
    public static object BsonValueToNetValue(BsonValue value)
    {
      // Both a missing value and an explicit BSON null become a .NET null, so callers never see
      // BsonNull.
      if (null == value || value is BsonNull)
      {
        return null;
      }

      // All Bson cases
      // https://github.com/mongodb/mongo-csharp-driver/blob/master/MongoDB.Bson/BsonType.cs
      // https://github.com/mongodb/mongo-csharp-driver/blob/v2.2.3/Core/Serialization/BsonValueSerializer.cs
      switch (value.BsonType)
      {
        case BsonType.Array:
          // Arrays are returned as JSON text rather than a list, so a single cell always holds one
          // scalar value.
          return value.AsBsonArray.ToJson();

        case BsonType.Double:
          return value.AsDouble;

        case BsonType.Boolean:
          return value.AsBoolean;

        case BsonType.DateTime:
          // BSON dates are stored in UTC; converting keeps the result's Kind as UTC instead of
          // leaving it unspecified.
          return value.ToUniversalTime();

        case BsonType.Int32:
          return value.AsInt32;

        case BsonType.Int64:
          return value.AsInt64;

        case BsonType.Decimal128:
          return value.AsDecimal;

        case BsonType.ObjectId:
          // ObjectId becomes its string form so it can be compared and displayed like any other
          // text key.
          return value.ToString();

        case BsonType.Null:
          return null;

        case BsonType.String:
          return value.AsString;

        // Timestamp is used by plan to implement for replication purpose
        // Will be ignored by application developer
        // BsonTimestamp.Timestamp - position the date was written (time), in seconds since Unix epoch
        case BsonType.Timestamp:
          // A BSON timestamp holds whole seconds since the Unix epoch, so a value of 60 becomes
          // 1970-01-01 00:01:00 UTC with no milliseconds.
          return new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value.AsBsonTimestamp.Timestamp);

        case BsonType.Binary:
          return value.AsBsonBinaryData;

        case BsonType.RegularExpression:
          return value.AsRegex;

        default:
          // Any type not listed above is read as a string, which throws if the value is not
          // actually a string.
          return value.AsString;
      }
    }

    /// <summary>
    /// Convert Bson Value to .Net value.
    /// </summary>
    /// <param name="value">BsonValue</param>
    /// <param name="type">target type</param>
    /// <returns>.Net value</returns>
    public static object BsonValueToNetValue(BsonValue value, Type type)
    {
      // Null input returns null before any type dispatch, so no conversion below has to handle
      // null.
      if (null == value || BsonNull.Value == value)
      {
        return null;
      }

      try
      {
        if (type == typeof(string))
        {
          switch (value.BsonType)
          {
            case BsonType.ObjectId:
              var id = value.AsObjectId; // ObjectId toString ignore RepresentationType
              return id.ToString();
            case BsonType.Array:
              return value.AsBsonArray.ToJson();
            case BsonType.Document:
              return value.AsBsonDocument.ToJson();
            default:
              return value.ToString();
          }
        }
        else if (type == typeof(int))
        {
          // Non-Int32 values go through the untyped conversion first; for example a double 3.7
          // becomes 4, because Convert.ToInt32 rounds to nearest.
          return value.IsInt32 ? value.AsInt32 : Convert.ToInt32(BsonValueToNetValue(value));
        }
        else if (type == typeof(long))
        {
          return value.IsInt64 ? value.AsInt64 : Convert.ToInt64(BsonValueToNetValue(value));
        }
        else if (type == typeof(double))
        {
          return value.IsDouble ? value.AsDouble : Convert.ToDouble(BsonValueToNetValue(value));
        }
        else if (type == typeof(decimal))
        {
          return value.IsDecimal128 ? value.AsDecimal : Convert.ToDecimal(BsonValueToNetValue(value));
        }
        else if (type == typeof(DateTime))
        {
          // 1. UTC time
          // 2. Timestamp 比 DateTime 的精度更低。没有毫秒和tick，只有秒。
          // 3. string
          if (value.IsBsonDateTime)
          {
            return value.ToUniversalTime();
          }
          else if (value.IsBsonTimestamp)
          {
            // BsonTimestamp.Timestamp - position the date was written (time), in seconds since Unix epoch
            return new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value.AsBsonTimestamp.Timestamp);
          }
          else
          {
            // Any other value is parsed as invariant-culture text and then shifted to UTC; a
            // non-string value throws here and ends up as null in the catch.
            return DateTime.Parse(value.AsString, CultureInfo.InvariantCulture, DateTimeStyles.None).ToUniversalTime();
          }
        }
        else if (type == typeof(bool))
        {
          return value.IsBoolean ? value.AsBoolean : Convert.ToBoolean(BsonValueToNetValue(value));
        }
        else
        {
          // 数组 -> string: JsonArray（字符串形式），解析时再解析为Json数组
          // json -> json array, json array -> array
          return value.IsString ? value.AsString : BsonValueToNetValue(value)?.ToString();
        }
      }
      catch (Exception ex)
      {
        // A failed conversion is written to the console and gives null, so one bad cell does not
        // stop the whole read.
        Console.WriteLine($"Convert value '{value.ToString()}' to type '{type.Name}' failed, error message: {ex.Message}");
        return null;
      }
    }
  }
}
