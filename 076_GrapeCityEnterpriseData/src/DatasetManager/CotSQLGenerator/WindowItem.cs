using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// 窗口函数
	/// </summary>
	internal class WindowItem : IItem, ISQLPart
	{
		/// <summary>
		/// 项类别
		/// </summary>
		public ItemType ItemType { get; set; } = ItemType.Window;
		/// <summary>
		/// 函数
		/// </summary>
		public FunctionItem FunctionItem { get; set; }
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
            // Unlike FunctionItem, "DST" becomes a plain COUNT here, without DISTINCT. QuotedExpr
            // on this item must carry the whole OVER clause, because it is written straight after
            // the function call.
            string function = this.FunctionItem.FunctionName.Equals("DST") ? "COUNT(" + this.FunctionItem.QuotedExpr + ")" : this.FunctionItem.FunctionName + "(" + this.FunctionItem.QuotedExpr + ")";
            // FunctionItem must be set. Its table name and alias are ignored; only this item's
            // alias is written.
            return $"{function} {this.QuotedExpr} AS {this.QuotedAlias} ";
        }
	}
}
