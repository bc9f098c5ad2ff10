/*
 * Carries one validation finding: a numeric code, a fixed English message, a warning flag and a
 * case-insensitive set of named details. PredefinedValidationResults hands out one such finding
 * for each known code. Each predefined property builds a new instance on every read, so details
 * attached with AddInfo stay with that one result. Every predefined entry is an error, not a
 * warning. The 100xx codes cover fields, expressions, parameters, filters and grouping, and the
 * 400xx codes cover incremental update settings.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Code, message and flag are fixed at construction; only Variables can change afterwards.
    /// </summary>
    public class DatasetModelValidationResult
    {
        /// <summary>
        /// DatasetModelValidator.Validate stops at the first result where this is false and keeps
        /// going past results where it is true.
        /// </summary>
        public bool IsWarning { get; }
        public int ErrorCode { get; }
        public string Message { get; }
        /// <summary>
        /// Keys compare ordinally and ignore case, so "FieldName" and "fieldname" name the same
        /// entry.
        /// </summary>
        public Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot create results with
        /// its own codes.
        /// </summary>
        internal DatasetModelValidationResult(int errorCode, string message, bool isWarning)
        {
            this.ErrorCode = errorCode;
            this.Message = message;
            this.IsWarning = isWarning;
        }
        /// <summary>
        /// Returns the same instance so details can be chained, as in E_10008.AddInfo("field",
        /// f).AddInfo("expr", e). Adding a name that is already present, in any casing, makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        internal DatasetModelValidationResult AddInfo(string name, object value)
        {
            this.Variables.Add(name, value);
            return this;
        }

    }

    
    /// <summary>
    /// Every property is expression-bodied, so each read creates a fresh result rather than sharing
    /// one object whose Variables would build up across callers.
    /// </summary>
    static class PredefinedValidationResults
    {
        /// <summary>
        /// Undefined field name in Sql expression, ex field name : {0}, ex expression : {1}
        /// 计算字段,检查非法的字段引用
        /// </summary>
        public static DatasetModelValidationResult E_10008 => new DatasetModelValidationResult(10008, "Calculated field is referencing an undefined field.", false);
        /// <summary>
        ///  Invalid sql expression
        /// 计算字段,排除上述两种错误后，还有以下引起計算字段语法错误的原因：
        ///	函数名错误;
        ///	括号不匹配;
        ///	字符串的单（或半角双）引号不匹配;
        ///	标识名不合法(含有字段名，但不加双引号，即'，，，符号);
        /// 参數名不合法(不需要括號，錯誤欄位)
        /// </summary>
        public static DatasetModelValidationResult E_10009 => new DatasetModelValidationResult(10009, "Syntax error found in expression of calculated field.", false);
        /// <summary>
        ///  Group field is undefined
        /// 未知聚合欄位，聚合欄位中引用了未知欄位
        /// </summary>
        public static DatasetModelValidationResult E_10010 => new DatasetModelValidationResult(10010, "Group field is undefined.", false);

        /// <summary>
        ///  Aggregation field is undefined
        /// 未知聚合欄位
        /// </summary>

        public static DatasetModelValidationResult E_10011 => new DatasetModelValidationResult(10011, "Aggregation field is referencing an undefined field.", false);

        /// <summary>
        /// Category field is undefined
        /// 未知對比欄位
        /// </summary>
        public static DatasetModelValidationResult E_10012 => new DatasetModelValidationResult(10012, "Category field is referencing an undefined field.", false);
        /// <summary>
        /// 计算字段有引用未知参数
        /// </summary>
        public static DatasetModelValidationResult E_10013 => new DatasetModelValidationResult(10013, "Calculated field is referencing an undefined parameter.", false);
        /// <summary>
        /// sql表达式有引用未知参数
        /// </summary>
        public static DatasetModelValidationResult E_10014 => new DatasetModelValidationResult(10014, "Sql expression is referencing an undefined parameter.", false);

        /// <summary>
        /// filter有引用未知参数
        /// </summary>
        public static DatasetModelValidationResult E_10015 => new DatasetModelValidationResult(10015, "Filter is referencing an undefined parameter.", false);
        /// <summary>
        /// 引擎运行时发生的错误未获取到预期的数据
        /// </summary>
        public static DatasetModelValidationResult E_10016 => new DatasetModelValidationResult(10016, "Runtime error.", false);

        /// <summary>
        /// 筛选条件字符串传表达式为[between]条件参数要求为2个，某些情况下前端传参为1个会导致数据集解析失败，要求报错提示
        /// </summary>
        public static DatasetModelValidationResult E_10017 => new DatasetModelValidationResult(10017, "Filter with BETWEEN operator requires 2 parameters.", false);

        /// <summary>
        /// CustomSql can not reference an UserContext parameter
        /// CustomSql不可以引用用戶參數
        /// </summary>
        public static DatasetModelValidationResult E_10018 => new DatasetModelValidationResult(10018, "CustomSql can not reference an User Context parameter.", false);

        /// <summary>
        /// Calculated field can not reference an UserContext parameter
        /// Calcfield不可以引用用戶參數
        /// </summary>
        public static DatasetModelValidationResult E_10019 => new DatasetModelValidationResult(10019, "Calculated field can not reference an User Context parameter.", false);

        /// <summary>
        /// Sql expression can not reference an UserContext parameter
        /// </summary>
        public static DatasetModelValidationResult E_10020 => new DatasetModelValidationResult(10020, "Sql expression can not reference an User Context parameter.", false);


        /// <summary>
        /// The 1024 limit appears only in this message text; this class does not count columns.
        /// </summary>
        public static DatasetModelValidationResult E_10021 => new DatasetModelValidationResult(10021, "Exceeded max column's count, limit count: 1024.", false);

        /// <summary>
        /// Covers a calculated field that lists itself among its own references, the shortest
        /// possible cycle.
        /// </summary>
        public static DatasetModelValidationResult E_10022 => new DatasetModelValidationResult(10022, "Calculated field can not reference itself.", false);

        /// <summary>
        /// Covers a longer chain of calculated fields that leads back to a field already on it,
        /// such as A→B→A, the kind of loop CircleReferenceChecker detects.
        /// </summary>
        public static DatasetModelValidationResult E_10023 => new DatasetModelValidationResult(10023, "Calculated field contains cycle reference.", false);

        /// <summary>
        /// Covers condition fields whose types differ and cannot be converted to one another.
        /// </summary>
        public static DatasetModelValidationResult E_10024 => new DatasetModelValidationResult(10024, "The condition field type is inconsistent and can not be converted.", false);

        /// <summary>
        /// Covers an and/or group that has no conditions inside it.
        /// </summary>
        public static DatasetModelValidationResult E_10029 => new DatasetModelValidationResult(10029, "The filter conditions contain empty and/or group", false);
        /// <summary>
        /// Covers two or more model fields that share a name.
        /// </summary>
        public static DatasetModelValidationResult E_10030 => new DatasetModelValidationResult(10030, "The model fields duplicated", false);
        public static DatasetModelValidationResult E_10031 => new DatasetModelValidationResult(10031, "The group by clause has invalid fields", false);
        /// <summary>
        /// Covers group by settings that clash with the grouping implied by SqlExpression fields.
        /// </summary>
        public static DatasetModelValidationResult E_10032 => new DatasetModelValidationResult(10032, "The group by clause conflicts with SqlExpression fieldsgroup", false);
        /// <summary>
        /// Covers selected fields that are missing from the group by clause.
        /// </summary>
        public static DatasetModelValidationResult E_10033 => new DatasetModelValidationResult(10033, "The selected fields are not in group by clause", false);
        /// <summary>
        /// This is the undefined-parameter counterpart of E_10014, for group by and aggregation
        /// expressions.
        /// </summary>
        public static DatasetModelValidationResult E_10034 => new DatasetModelValidationResult(10034, "The group by or aggregation SqlExpression is referencing an undefined parameter.", false);

        /// <summary>
        /// This is the User Context counterpart of E_10020, for group by and aggregation
        /// expressions.
        /// </summary>
        public static DatasetModelValidationResult E_10035 => new DatasetModelValidationResult(10035, "The group by or aggregation Sqlexpression can not reference an User Context parameter.", false);

        /// <summary>
        /// Custom sql table parameters are not found. Possible cause is that data source file is damaged manually.
        /// </summary>
        public static DatasetModelValidationResult E_10036 => new DatasetModelValidationResult(10036, "The current custom Sql table is corrupted, the bound parameters are not found.", false);

        /// <summary>
        /// The 400xx codes reject settings that incremental update cannot handle; this one covers
        /// the MultiDatasource case.
        /// </summary>
        public static DatasetModelValidationResult E_40001 => new DatasetModelValidationResult(40001, "MultiDatasource is not supported in incremental update.", false);

        public static DatasetModelValidationResult E_40002 => new DatasetModelValidationResult(40002, "Custom SQL table is not supported in incremental update.", false);

        /// <summary>
        /// Group fields (here) and category fields (E_40004) cannot be used with incremental
        /// update.
        /// </summary>
        public static DatasetModelValidationResult E_40003 => new DatasetModelValidationResult(40003, "Group fields is not allowed to use in incremental update.", false);

        public static DatasetModelValidationResult E_40004 => new DatasetModelValidationResult(40004, "Category fields is not allowed to use in incremental update.", false);

        /// <summary>
        /// Covers a field named for incremental update that is not among the dataset fields.
        /// </summary>
        public static DatasetModelValidationResult E_40005 => new DatasetModelValidationResult(40005, "Incremental update field does not contain in fields.", false);
        public static DatasetModelValidationResult E_40006 => new DatasetModelValidationResult(40006, "Incremental update settings is empty.", false);

    }


}
