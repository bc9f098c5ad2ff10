using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// sql元素
	/// </summary>
	internal class Item : IItem, ISQLPart
	{
		/// <summary>
		/// 项类别
		/// </summary>
		public ItemType ItemType { get; set; } = ItemType.Item;
		/// <summary>
		/// 表名称
		/// </summary>
		public string TableName { get; set; } = string.Empty;
		/// <summary>
		/// 表达式
		/// </summary>
		public string Expr { get; set; } = string.Empty;
		/// <summary>
		/// 别名
		/// </summary>
		public string Alias { get; set; } = string.Empty;
		/// <summary>
		/// 被引号括起的表达式
		/// </summary>
		public string QuotedExpr { get; set; }
		/// <summary>
		/// 被引号括起的别名
		/// </summary>
		public string QuotedAlias { get; set; }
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
		/// 额外关系
		/// </summary>
		public string RelatedInfo { get; set; }

		/// <summary>
		/// ToSql
		/// </summary>
		public string ToSQL()
		{
			// An empty table name leaves the expression unqualified. An empty alias drops the AS
			// part.
			if (string.IsNullOrEmpty(this.TableName))
			{
				if (string.IsNullOrEmpty(this.QuotedAlias))
				{
					// A missing expression with no alias renders as empty text, which is what lets
					// SQLSelectQuery leave out an empty WHERE.
					return this.QuotedExpr ?? "";
				}
				else
				{
					return $"{QuotedExpr} AS {QuotedAlias}";
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.QuotedAlias))
				{
					return this.TableName + "." + QuotedExpr;
				}
				else
				{
					return $"{this.TableName}.{QuotedExpr} AS {QuotedAlias}";
				}
			}
		}

	}
}
