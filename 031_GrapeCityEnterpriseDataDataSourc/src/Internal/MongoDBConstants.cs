namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// 常量
  /// </summary>
  internal class MongoDBConstants
  {
    /// <summary>
    /// 聚合节点__ParentId列名
    /// </summary>
    public const string ParentIdColumnName = "P_id";

    /// <summary>
    /// 索引列名
    /// </summary>
    public const string IndexColumnName = "_index";

    /// <summary>
    /// aggregate
    /// </summary>
    public const string AGGREGATE = "aggregate";

    /// <summary>
    /// pipeline
    /// </summary>
    public const string PIPELINE = "pipeline";

    /// <summary>
    /// $unwind
    /// </summary>
    public const string UNWIND = "$unwind";

    /// <summary>
    /// $group
    /// </summary>
    public const string GROUP = "$group";

    /// <summary>
    /// $sum
    /// </summary>
    public const string SUM = "$sum";

    /// <summary>
    /// $cond
    /// </summary>
    public const string COND = "$cond";

    /// <summary>
    /// $ifNull
    /// </summary>
    public const string IFNULL = "$ifNull";

    /// <summary>
    /// $addFields
    /// </summary>
    public const string ADDFIELDS = "$addFields";

    /// <summary>
    /// $match
    /// </summary>
    public const string MATCH = "$match";

    /// <summary>
    /// $project
    /// </summary>
    public const string PROJECT = "$project";

    /// <summary>
    /// $sort
    /// </summary>
    public const string SORT = "$sort";

    /// <summary>
    /// $limit
    /// </summary>
    public const string LIMIT = "$limit";

    /// <summary>
    /// $skip
    /// </summary>
    public const string SKIP = "$skip";

    /// <summary>
    /// $and
    /// </summary>
    public const string AND = "$and";

    /// <summary>
    /// $or
    /// </summary>
    public const string OR = "$or";

    /// <summary>
    /// $not
    /// </summary>
    public const string NOT = "$not";

    /// <summary>
    /// $eq
    /// </summary>
    public const string EQ = "$eq";

    /// <summary>
    /// $ne
    /// </summary>
    public const string NEQ = "$ne";

    /// <summary>
    /// $gt
    /// </summary>
    public const string GT = "$gt";

    /// <summary>
    /// $gte
    /// </summary>
    public const string GTE = "$gte";

    /// <summary>
    /// $lt
    /// </summary>
    public const string LT = "$lt";

    /// <summary>
    /// $lte
    /// </summary>
    public const string LTE = "$lte";

    /// <summary>
    /// $cmp
    /// </summary>
    public const string CMP = "$cmp";

    /// <summary>
    /// $regex
    /// </summary>
    public const string REGEX = "$regex";

    /// <summary>
    /// $in
    /// </summary>
    public const string IN = "$in";

    /// <summary>
    /// $nin
    /// </summary>
    public const string NIN = "$nin";

    /// <summary>
    /// $literal
    /// </summary>
    public const string LITERAL = "$literal";

    /// <summary>
    /// $lookup
    /// </summary>
    public const string LOOKUP = "$lookup";

    /// <summary>
    /// localField
    /// </summary>
    public const string LOCALFIELD = "localField";

    /// <summary>
    /// from
    /// </summary>
    public const string FROM = "from";

    /// <summary>
    /// foreignField
    /// </summary>
    public const string FOREIGNFIELD = "foreignField";

    /// <summary>
    /// as
    /// </summary>
    public const string AS = "as";

    /// <summary>
    /// path
    /// </summary>
    public const string PATH = "path";

    /// <summary>
    /// includeArrayIndex
    /// </summary>
    public const string INCLUDEARRAYINDEX = "includeArrayIndex";

    /// <summary>
    /// preserveNullAndEmptyArrays
    /// </summary>
    public const string PRESERVENULLANDEMPTYARRAYS = "preserveNullAndEmptyArrays";

    /// <summary>
    /// 支持的逻辑操作符
    /// </summary>
    public static IReadOnlyDictionary<string, string> SupportedLogicalOperators = new Dictionary<string, string>
    {
      { "AND", "$and" },
      { "OR", "$or" },
    };

    /// <summary>
    /// 支持的比较操作符
    /// </summary>
    public static IReadOnlyDictionary<string, string[]> SupportedComparisonOperators = new Dictionary<string, string[]>
    {
      { "=", new[] { "$eq", "$eq" } },
      { "!=", new[] { "$ne", "$ne" } },
      { "<>", new[] { "$ne", "$ne" } },
      { ">", new[] { "$gt", "$lt" } },
      { ">=", new[] { "$gte", "$lte" } },
      { "<", new[] { "$lt", "$gt" } },
      { "<=", new[] { "$lte", "$gte" } },
    };

    /// <summary>
    /// 支持的关键字操作符
    /// </summary>
    public static IReadOnlyDictionary<string, string> SupportedKeywordOperators = new Dictionary<string, string>
    {
      { "IS", "$eq" },
      { "IS NOT", "$ne" },
      { "LIKE", "$regex" },
      { "NOT LIKE", "$not" },
      { "IN", "$in" },
      { "NOT IN", "$nin" }
    };

    /// <summary>
    /// 支持的数学运算符
    /// </summary>
    public static IReadOnlyDictionary<string, (string opName, bool isMultiParams)> SupportedMathematicOperations = new Dictionary<string, (string opName, bool isMultiParams)>
    {
      { "+", ("$add", true) },
      { "-", ("$subtract", true) },
      { "*", ("$multiply", true) },
      { "/", ("$divide", true) },
      { "%", ("$mod", true) },
    };

    /// <summary>
    /// 支持的运算符
    /// </summary>
    public static IReadOnlyList<string> SupportedOperators = SupportedLogicalOperators.Keys.Concat(SupportedComparisonOperators.Keys).Concat(SupportedKeywordOperators.Keys).Concat(SupportedMathematicOperations.Keys).ToList();

    /// <summary>
    /// 支持的聚合函数
    /// </summary>
    public static IReadOnlyDictionary<string, (string opName, bool isMultiParams)> SupportedAggregationFunctions = new Dictionary<string, (string opName, bool isMultiParams)>
    {
      { "COUNT", ("$sum", false) },
      { "SUM", ("$sum", false) },
      { "MAX", ("$max", false) },
      { "MIN", ("$min", false) },
      { "AVG", ("$avg", false) },
    };

    /// <summary>
    /// 支持的算术函数
    /// </summary>
    public static IReadOnlyDictionary<string, (string opName, bool isMultiParams)> SupportedArithmeticFunctions = new Dictionary<string, (string opName, bool isMultiParams)>
    {
      { "ABS", ("$abs", false) },
      { "CEILING", ("$ceil", false) },
      { "EXP", ("$exp", false) },
      { "FLOOR", ("$floor", false) },
      { "LOG", ("$log", true) },
      { "LOG10", ("$log10", false) },
      { "POWER", ("$pow", true) },
      { "SQRT", ("$sqrt", false) },
    };

    /// <summary>
    /// 支持的字符串函数
    /// </summary>
    public static IReadOnlyDictionary<string, (string opName, bool isMultiParams)> SupportedStringFunctions = new Dictionary<string, (string opName, bool isMultiParams)>
    {
      { "CONCAT", ("$concat", true) },
      { "INDEXOF", ("$indexOfCP", true) },
      { "LEN", ("$strLenCP", false) },
      { "SUBSTRING", ("$substrCP", true) },
      { "LOWER", ("$toLower", false) },
      { "UPPER", ("$toUpper", false) },
    };

    /// <summary>
    /// 支持的函数
    /// </summary>
    public static IReadOnlyDictionary<string, (string opName, bool isMultiParams)> SupportedFunctions = SupportedAggregationFunctions
      .Concat(SupportedArithmeticFunctions)
      .Concat(SupportedStringFunctions)
      .ToDictionary(d => d.Key, d => d.Value);
  }
}
