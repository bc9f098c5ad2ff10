/*
 * Turns an aggregation model, given as JSON or as an object, plus COT metadata into a dictionary
 * of SQL strings, each call delegating to a new SQLSelectBuilder. The overloads differ only in the
 * extra WHERE clause they pass on: none, text from the caller, or a clause built from a parameter
 * model, which also returns its parameter values through an out argument.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;

/// <summary>
/// 使用 COT1 的数据模型和 COT1 的分析模型生成 SQL
/// </summary>
public class CotSQLGenerator
{
    /// <summary>
    /// CView3.0 和 i 平台的分析服务调用此方法使用 JSON 输入生成 SQL 并返回
    /// </summary>
    public Dictionary<string, string> GetSql(string json, ICotMeta meta, IReadOnlyDictionary<string, object> extentionInfo = null)
    {
        // The JSON is parsed into a model first, and the result then goes through the object
        // overload with no extra WHERE clause.
        var model = AggregationModel.FromJson(json);
        return GetSql(model, meta, extentionInfo);
    }

    /// <summary>
    /// 上下文过滤
    /// </summary>
    public Dictionary<string, string> GetSql(AggregationModel model, ICotMeta meta, string tableWhereClause, IReadOnlyDictionary<string, object> extensionInfo = null)
    {
        // Null and empty text both reach the builder as null, so an empty clause counts as no
        // clause.
        if (string.IsNullOrEmpty(tableWhereClause))
        {
            return new SQLSelectBuilder().Generate(model, meta, null, extensionInfo);
        }

        return new SQLSelectBuilder().Generate(model, meta, tableWhereClause, extensionInfo);
    }

    /// <summary>
    /// CView3.0 和 i 平台的分析服务调用此方法使用对象输入生成 SQL 并返回
    /// </summary>
    public Dictionary<string, string> GetSql(AggregationModel model, ICotMeta meta, IReadOnlyDictionary<string, object> extentionInfo = null)
    {
        return new SQLSelectBuilder().Generate(model, meta, null, extentionInfo);
    }

    public Dictionary<string, string> GetSql(
        AggregationModel model,
        ICotMeta meta,
        CotParameterModel cotParameterModel,
        out Dictionary<string, object> parameterDict)
    {
        // Processing the dataset filter tree yields both the WHERE clause text and the parameter
        // values that clause refers to.
        var(generatedWhereSqlClause,tmpParameterDict) = new CotParameterAndSQLClasueGenerator(cotParameterModel, meta).ProcessDatasetFilterTree();
        parameterDict = tmpParameterDict;
        // Extension info is always null on this path.
        return new SQLSelectBuilder().Generate(model, meta, generatedWhereSqlClause, null);
    }
}
