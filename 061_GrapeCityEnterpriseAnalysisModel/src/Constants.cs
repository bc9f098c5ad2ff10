/*
 * Collects the string constants used to build DAX text and to read settings. They cover DAX
 * keywords and functions, comparison and logical operators in symbol and word form, filter method
 * names, aggregation and window-function names with frame words, and keys for configuration and
 * dictionaries. ExtraConstants repeats several of these keys with the same text and adds a
 * database-type name and a custom-attribute key. TableBase.ToDaxString uses EVALUATE and ORDER_BY.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Every member is const, so C# compiles each value into the code that uses it; after changing
    /// a value, every assembly that refers to it must be rebuilt to see the new text.
    /// </summary>
    public static class Constants
    {
        // 表达式相关常量
        public const string EVALUATE = "EVALUATE";
        public const string TOPNSKIP = "TOPNSKIP";
        public const string TOPN = "TOPN";
        public const string SELECTCOLUMNS = "SELECTCOLUMNS";
        public const string ADDCOLUMNS = "ADDCOLUMNS";
        public const string SUMMARIZECOLUMNS = "SUMMARIZECOLUMNS";
        public const string SUMMARIZE = "SUMMARIZE";
        public const string FILTER = "FILTER";
        public const string ROW = "ROW";
        public const string CALCULATETABLE = "CALCULATETABLE";
        public const string CALCULATE = "CALCULATE";
        public const string PARTITIONBY = "PARTITIONBY";
        /// <summary>
        /// A single mixed-case word, kept apart from ORDER_BY below, which is upper case with a
        /// space.
        /// </summary>
        public const string OrderBy = "OrderBy";  // To easy parse json
        /// <summary>
        /// TableBase.ToDaxString writes this text, one space, and then the comma-joined sort items
        /// on the same line.
        /// </summary>
        public const string ORDER_BY = "ORDER BY";
        /// <summary>
        /// Same text as the literals TableBase.ToDaxString appends after each sort item, though
        /// that method does not read these two constants.
        /// </summary>
        public const string ASC = "ASC";
        public const string DESC = "DESC";
        public const string DISTINCT = "DISTINCT";
        public const string UNION = "UNION";
        public const string UNIONALL = "UNIONALL";
        public const string DATEADD = "DATEADD";
        public const string REMOVEFILTERS = "REMOVEFILTERS";
        public const string RIGHT = "RIGHT";
        public const string LEFT = "LEFT";
        public const string FIND = "FIND";
        public const string LEN = "LEN";
        public const string SELECTATTRIBUTES = "SELECTATTRIBUTES"; // 自定义的方法
        // operator
        public const string EQUAL = "=";
        public const string NOT_EQUAL = "<>";
        public const string Subtract = "-";
        public const string OPERATOR_OR = "||";
        public const string Or = "Or";
        public const string OPERATOR_AND = "&&";
        public const string And = "And";
        public const string IN = "IN";
        public const string NOT = "NOT";
        public const string IF = "IF";
        public const string SWITCH = "SWITCH";
        public const string GREATER_EQUAL = ">=";
        public const string GREATER = ">";
        public const string LESS_EQUAL = "<=";
        public const string LESS = "<";
        public const string DIVIDE = "DIVIDE";
        // 过滤的方法
        public const string UPPER = "Upper";
        public const string CONTAINS = "Contains";
        public const string BEGIN_WITH = "BeginsWith";
        public const string END_WITH = "EndWith";
        public const string BETWEEN = "Between";
        public const int TenThousandAndOne = 10001;

        // 聚合方法
        public const string SUMX = "SUMX";
        /// <summary>
        /// The C# names are shorter than the text they hold: AVGX holds AVERAGEX and AVG holds
        /// AVERAGE.
        /// </summary>
        public const string AVGX = "AVERAGEX";
        public const string MAXX = "MAXX";
        public const string MINX = "MINX";
        public const string COUNTX = "COUNTX";
        public const string DISTINCTCOUNTX = "DISTINCTCOUNTX";
        public const string SUM = "SUM";
        public const string AVG = "AVERAGE";
        public const string MAX = "MAX";
        public const string MIN = "MIN";
        public const string COUNT = "COUNT";
        public const string FIRST = "FIRSTVALUEW";
        public const string RANK = "RANK";

        // 窗口函数
        public const string SUMW = "SUMW";
        public const string AVGW = "AVGW";
        public const string MAXW = "MAXW";
        public const string MINW = "MINW";
        public const string COUNTW = "COUNTW";

        public const string RANKW = "RANKW";
        public const string DENSERANKW = "DENSERANKW";
        public const string ROWNUMBERW = "ROWNUMBERW";

        /// <summary>
        /// ICalcValueBuilder.GetFrame takes a first string argument named rangeOrRow, and RANGE and
        /// ROWS spell those two choices.
        /// </summary>
        public const string RANGE = "RANGE";
        public const string ROWS = "ROWS";
        public const string UNBOUNDED = "UNBOUNDED";
        public const string PRECEDING = "PRECEDING";
        public const string FOLLOWING = "FOLLOWING";
        public const string WINDOWFRAME = "WINDOWFRAME";

        // 星期方法
        public const string WEEKNUM = "WEEKNUM";
        // 拼接符
        public const string SEPERATOR = "___";

        // 虚拟表
        public const string COT_TABLE = "COT_Table";

        // 计算列的处理方式
        public const string USE_CALCULATED_COLUMN_AS_ORIGINAL = "USE_CALCULATED_COLUMN_AS_ORIGINAL";

        // 衍生字段的处理方式
        public const string USE_EXTRACT_COLUMN_AS_ORIGINAL = "USE_EXTRACT_COLUMN_AS_ORIGINAL";


        // 正常配置项(用配置项来隔离provider的变化)
        public const string PROVIDER_NAME = "PROVIDER_NAME";

        // 字典中的值
        public const string HasSortColumns = "HasSortColumns";

        // 需要根据安全过滤的表名字
        public const string SecurityFilterTableNames = "SecurityFilterTableNames";

        // 不需要检查关系路径
        public const string NoNeedCheckPath = "NoNeedCheckPath";

        /// <summary>
        /// These four keys, together with HasSortColumns and COT_TABLE, also appear in
        /// ExtraConstants with identical text, so a value stored under either class's constant is
        /// found with the other's.
        /// </summary>
        public const string USE_AS_ORIGINAL_COLUMN = "USE_AS_ORIGINAL_COLUMN";
        public const string USE_CN_SORT_COLUMN = "USE_CN_SORT_COLUMN";
        public const string IMPLICIT_COLUMN = "IMPLICIT_COLUMN";
        public const string CN_SORT_COLUMN = "CN_SORT_COLUMN";

        public const string ValidateIntegrity = "ValidateIntegrity";

        // [行过滤能力] LPS14705
        // 是否是bolap数据集
        public const string IsCachedDataset = "IsCachedDataset";
    }


    /// <summary>
    /// The keys it shares with Constants must keep the same text in both classes, or values stored
    /// under one name stop matching lookups made with the other.
    /// </summary>
    public static class ExtraConstants
    {
        #region Database类型

        public const string MONETDB = "MonetDB";

        #endregion

        public const string HasSortColumns = "HasSortColumns";

        //是否列,区分运算字段对应的数据列
        public const string USE_AS_ORIGINAL_COLUMN = "USE_AS_ORIGINAL_COLUMN";

        //使用中文排序列
        public const string USE_CN_SORT_COLUMN = "USE_CN_SORT_COLUMN";
        //隐式，
        public const string IMPLICIT_COLUMN = "IMPLICIT_COLUMN";
        //中文排序列
        public const string CN_SORT_COLUMN = "CN_SORT_COLUMN";
        //虚拟表
        public const string COT_TABLE = "COT_Table";

        //自定义属性
        public const string CustomAttributeExt = "CustomAttributeExt";
    }
}
