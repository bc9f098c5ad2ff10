/*
 * Produces the text of a SELECT statement from its parts. When `list` holds member queries, the
 * result is their UNION ALL. Otherwise the clauses are appended in fixed order: the select items,
 * then FROM, WHERE, GROUP BY, ORDER BY and LIMIT/OFFSET, each ending in a newline. Every part is
 * rendered through its own `ToSQL`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// SQL查询元素
	/// </summary>
	internal class SQLSelectQuery : ISQLPart
	{
		/// <summary>
		/// 点集
		/// </summary>
		public List<IItem> SelectItems { get; set; } = new List<IItem>();
		/// <summary>
		/// From元素
		/// </summary>
		public Item From { get; set; } = null;
		/// <summary>
		/// Where元素
		/// </summary>
		public Item Where { get; set; } = null;
		/// <summary>
		/// GroupBy元素
		/// </summary>
		public List<Item> GroupByList { get; set; } = new List<Item>();
		/// <summary>
		/// OrderBy元素
		/// </summary>
		public List<OrderItem> OrderByList { get; set; } = new List<OrderItem>();
		/// <summary>
		/// 是否是全异去重
		/// </summary>
		public string Distinct { get; set; } = string.Empty;
		/// <summary>
		/// 取值个数
		/// </summary>
		public int Limit { get; set; }
		/// <summary>
		/// 偏移
		/// </summary>
		public uint Offset { get; set; }
		/// <summary>
		/// 集合
		/// </summary>
		public List<SQLSelectQuery> list { get; set; } = new List<SQLSelectQuery>();
		/// <summary>
		/// sql
		/// </summary>
		public string ToSQL()
		{

			// When union members exist, this query's own select items and clauses are not emitted.
			// Members A and B give "(A) UNION ALL (B)", and a member may itself be a union.
			if (this.list.Count > 0)
			{
				return string.Join(" UNION ALL ", this.list.Select(x => "(" + x.ToSQL() + ")"));
			}
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT ");
			// `Distinct` is inserted verbatim between spaces, so an empty value leaves only
			// spacing and any other value becomes part of the statement.
			sql.Append($" {this.Distinct} ");
			sql.Append(string.Join(" , ", this
						.SelectItems
						.Select(
							item => item.ToSQL()).ToList()));
			sql.Append(Environment.NewLine);
			// An `Item` with no table, no alias and a null quoted expression renders as empty
			// text, and then no WHERE is emitted.
			string whereClauses = this.Where != null ? this.Where.ToSQL() : string.Empty;
			if (From != null)
			{
				sql.Append(" FROM ");
				sql.Append(From.ToSQL());
				sql.Append(Environment.NewLine);
			}
			if (!string.IsNullOrEmpty(whereClauses))
			{
				sql.Append(" WHERE ");
				sql.Append(whereClauses);
				sql.Append(Environment.NewLine);
			}
			if (this.GroupByList.Count > 0)
			{
				sql.Append(" GROUP BY ");
				List<string> sqlList = new List<string>();
				foreach (var sqlKey in this.GroupByList)
				{
					// Null entries are skipped rather than rendered; the same applies to the ORDER
					// BY list below.
					if (sqlKey != null)
					{
						sqlList.Add(sqlKey.ToSQL());
					}
				}
				sql.Append(string.Join(" , ", sqlList));
				sql.Append(Environment.NewLine);
			}
			if (this.OrderByList.Count > 0)
			{
				sql.Append(" ORDER BY ");
				List<string> sqlList = new List<string>();
				foreach (var sqlOrder in this.OrderByList)
				{
					if (sqlOrder != null)
						sqlList.Add(sqlOrder.ToSQL());
				}
				sql.Append(string.Join(" , ", sqlList));
				sql.Append(Environment.NewLine);
			}

			// A `Limit` of 0 means no paging clause. `Offset` acts as a page number multiplied by
			// `Limit`: `Limit` 20 and `Offset` 2 give OFFSET 40.
			if (Limit != 0)
			{
				sql.Append($" LIMIT {Limit} ");
				sql.Append(Environment.NewLine);
				sql.Append($" OFFSET {Offset * Limit}");
			}
			return sql.ToString();
		}

	}
}
