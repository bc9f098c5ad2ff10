using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// 函数元素
	/// </summary>
	internal class FunctionItem : IItem, ISQLPart
	{
		/// <summary>
		/// 项类别
		/// </summary>
		public ItemType ItemType { get; set; } = ItemType.Function;

		/// <summary>
		/// 函数名称
		/// </summary>
		public string FunctionName { get; set; }
		/// <summary>
		/// 表名称
		/// </summary>
		public string TableName { get; set; }
		/// <summary>
		/// 表达式
		/// </summary>
		public string Expr { get; set; }
		/// <summary>
		/// 别名
		/// </summary>
		public string Alias { get; set; }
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
			// "DST" is rendered as COUNT(DISTINCT expr); any other name is used as the function
			// itself. A table name, when set, qualifies the expression, and the alias is always
			// written, so QuotedAlias must be set.
			return string.IsNullOrEmpty(this.TableName) ?
					this.FunctionName.Equals("DST") ?
					$"COUNT(DISTINCT {QuotedExpr}) AS {QuotedAlias}" :
					$"{FunctionName}({QuotedExpr}) AS {QuotedAlias}" :
					this.FunctionName.Equals("DST") ?
					$"COUNT(DISTINCT {this.TableName}.{QuotedExpr}) AS {QuotedAlias}" :
					$"{FunctionName} ({ TableName}.{QuotedExpr}) AS {QuotedAlias}";
		}

	}
}
