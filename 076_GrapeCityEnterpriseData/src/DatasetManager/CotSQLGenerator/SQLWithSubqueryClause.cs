using System;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// With子句元素
	/// </summary>
	internal class SQLWithSubqueryClause : ISQLPart
	{
		/// <summary>
		/// 子句别名
		/// </summary>
		public string Alias { get; set; }
		/// <summary>
		/// 类型值
		/// </summary>
		public SQLType Type { get; set; } = new SQLType();
		/// <summary>
		/// 子查询
		/// </summary>
		public SQLSelectQuery WithClasue { get; set; }

		/// <summary>
		/// ToSql
		/// </summary>
		public string ToSQL()
		{
			// Renders one named WITH entry as "alias AS ( query )"; the WITH keyword and the
			// commas between entries come from the caller.
			return $@"{Alias} AS ( {this.WithClasue.ToSQL()} ) {Environment.NewLine}";
		}
	}
}
