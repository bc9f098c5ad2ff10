using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// OrderBy元素
	/// </summary>
	internal class OrderItem : IItem, ISQLPart
	{
		/// <summary>
		/// 项类别
		/// </summary>
		public ItemType ItemType { get; set; } = ItemType.Order;
		/// <summary>
		/// 表名称
		/// </summary>
		public string TableName { get; set; } = string.Empty;
		/// <summary>
		/// 列名称
		/// </summary>
		public string ColumnName { get; set; } = string.Empty;
		/// <summary>
		/// 列名称被引号括起
		/// </summary>
		public string QuotedColumnName { get; set; } = string.Empty;
		/// <summary>
		/// order语句
		/// </summary>
		public string Order { get; set; }
		/// <summary>
		/// sql表达式
		/// </summary>
		public string SqlExpr { get; set; }
		/// <summary>
		/// 度量类型
		/// </summary>
		public DimensionType DimensionType { get; set; } = DimensionType.None;
		/// <summary>
		/// 聚合值类型
		/// </summary>
		public AggregationValueType AggregationValueType { get; set; } = AggregationValueType.None;
		/// <summary>
		/// 计算值类型
		/// </summary>
		public CalcValueType CalcValueType { get; set; } = CalcValueType.None;
		/// <summary>
		/// 表达式
		/// </summary>
		public string Expr { get; set; }
		/// <summary>
		/// 别名
		/// </summary>
		public string Alias { get; set; }
		/// <summary>
		/// 额外关系
		/// </summary>
		public string RelatedInfo { get; set; }

		/// <summary>
		/// 如何转sql
		/// </summary>
		public string ToSQL()
		{
			// A non-empty SqlExpr is written verbatim and replaces the column, table and
			// direction.
			if (string.IsNullOrEmpty(this.SqlExpr))
			{
				// The direction text is appended unchanged, so an empty Order leaves the database
				// default order, plus a trailing space.
				return !string.IsNullOrEmpty(this.TableName) ?
					$"{TableName}.{this.QuotedColumnName} {Order}" : QuotedColumnName + " " + Order;
			}
			else
			{
				return this.SqlExpr;
			}
		}
	}
}
