namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// SQL元素类型
	/// </summary>
	internal class SQLType
	{
		/// <summary>
		/// 业务类型
		/// </summary>
		public BusinessType BusinessType { get; set; }
		/// <summary>
		/// SQL部分类型
		/// </summary>
		public SQLPartType SQLPartType { get; set; }

	}
}
