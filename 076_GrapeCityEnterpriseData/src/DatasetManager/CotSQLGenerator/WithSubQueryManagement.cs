using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// With子句管理
	/// </summary>
	internal class WithSubQueryManagement : ISQLPart
	{
		/// <summary>
		/// With子句集合
		/// </summary>
		public List<SQLWithSubqueryClause> WithSubqueries { get; set; } = new List<SQLWithSubqueryClause>();
		/// <summary>
		/// 聚合子查询
		/// </summary>
		public List<ImplicitColumn> ImplicitAggregationColumns { get; set; } = new List<ImplicitColumn>();
		/// <summary>
		/// 窗口子查询
		/// </summary>
		public List<ImplicitColumn> ImplicitWindowColumns { get; set; } = new List<ImplicitColumn>();
		/// <summary>
		/// 查询语句
		/// </summary>

		public SQLSelectQuery Query { get; set; }

		/// <summary>
		/// ToSql
		/// </summary>
		public string ToSQL()
		{
			// All WITH entries are joined by commas in front of the main query and the statement
			// ends with a semicolon. With no entries, a bare WITH is still written.
			return $"WITH  {string.Join(" , ", this.WithSubqueries.Select(withQuery => withQuery.ToSQL()).ToList())} {Environment.NewLine} {this.Query.ToSQL()} ;";
		}
	}

	/// <summary>
	/// 隐式列
	/// </summary>
	internal class ImplicitColumn
	{
		/// <summary>
		/// 合并列
		/// </summary>
		public DivideTypeEnum Type { get; set; }
		/// <summary>
		/// 计算值
		/// </summary>
		public ICalcValue Target { get; set; }
		/// <summary>
		/// 隐式sum
		/// </summary>
		public IItem SumExpr { get; set; }
		/// <summary>
		/// 隐式count
		/// </summary>
		public IItem CountExpr { get; set; }
		/// <summary>
		/// 隐式checknull
		/// </summary>
		public IItem CheckNullExpr { get; set; }
		/// <summary>
		/// 隐式checknull n
		/// </summary>
		public int CheckNullNumber { get; set; }
	}
}
