using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
    /// <summary>
    /// 本地实体数据库构建查询接口
    /// </summary>
	public interface ILocalEntityGeneratorQuery
    {
        /// <summary>
        /// 本地实体查询预处理SQL
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="dataPackets"></param>
        /// <returns></returns>
		string PretreatmentSql(IReadOnlyList<ILocalEntity> entities, IReadOnlyList<ILocalDataPacket> dataPackets);
        /// <summary>
        /// 本地实体查询SQL
        /// </summary>
        /// <param name="entitiy"></param>
        /// <param name="dataPacket"></param>
        /// <returns></returns>
        string QueryTextSql(ILocalEntity entitiy, ILocalDataPacket dataPacket);
    }
}
