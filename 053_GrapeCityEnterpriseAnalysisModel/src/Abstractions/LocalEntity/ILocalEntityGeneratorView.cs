namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
    /// <summary>
    /// 本地实体数据库构建预览接口
    /// </summary>
	public interface ILocalEntityGeneratorView
	{
        /// <summary>
        /// 本地实体查询预处理SQL
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
		string PretreatmentSql(ILocalEntity entity);
        /// <summary>
        /// 本地实体查询SQL
        /// </summary>
        /// <param name="entitiy"></param>
        /// <returns></returns>
        string QueryTextSql(ILocalEntity entitiy);
	}
}
