using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	/// <summary>
	/// Every method flattens record by record: each record's selector results come out together, in
	/// selector order, before the next record's. The result length is the record count times the
	/// selector count, so 3 records with 2 selectors give 6 values. The two methods that test for
	/// null emit one null per selector for a missing record, so later columns stay aligned. The
	/// other methods call the selectors on every record, null or not. The selector sequences are
	/// enumerated once per record, and ToArray evaluates everything immediately.
	/// </summary>
	public static partial class TupleArrayUtility
	{
		#region item1 - item927

		/// <example>value[0].r.item1, value[0].r.item2, ..., value[N].r.item1, value[N].r.item2</example>
		public static object[] Transform2To2N<Tin>(this IEnumerable<Func<Tin, object>> fs, IEnumerable<Tin> values)
			=> values.SelectMany(v => fs.Select(f => f.Invoke(v))).ToArray();

		/// <example>value[0], value[1], ..., value[N], value[0]?.r.item1, value[0]?.r.item2, ..., value[N]?.r.item1, value[N]?.r.item2</example>
		public static object[] Transform1To1N1Or2N<Tin>(this Func<Tin, object> f1, IEnumerable<Func<Tin, object>> fs, IEnumerable<Tin> values)
			=> values.SelectMany(v => new[] { f1(v) }.Concat(fs.Select(f => (object)f(v)))).ToArray();

		/// <example>value[0], value[1], ..., value[N], value[0].r.item1, value[0].r.item2, ..., value[N].r.item1, value[N].r.item2</example>
		public static object[] Transform1To1N2Or2N<Tin>(this IEnumerable<Func<Tin, object>> fs1, IEnumerable<Func<Tin, object>> fs2, IEnumerable<Tin> values)
			=> values.SelectMany(v => fs1.Select(f => f(v)).Concat(fs2.Select(f => (object)f(v)))).ToArray();

		/// <example>value[0].r.item1, value[0].r.item2, ..., value[N].r.item1, value[N].r.item2, NULL, NULL, ..., NULL, NULL</example>
		public static object[] Transform2Nto2N2N<Tin>(this IEnumerable<Func<Tin, object>> fs1, IEnumerable<Func<Tin, object>> fs2, IEnumerable<Tin> values)
			=> values.SelectMany(v => v == null ? fs1.Concat(fs2).Select(f => (object)null).ToArray() : fs1.Concat(fs2).Select(f => (object)f(v)).ToArray()).ToArray();

		/// <example>value[0], value[1], ..., value[N], value[0].r.item1, value[0].r.item2, ..., value[N].r.item1, value[N].r.item2, NULL, NULL, ..., NULL, NULL</example>
		public static object[] Transform1To1N2Or2N2N2N<Tin>(this IEnumerable<Func<Tin, object>> fs1, IEnumerable<Func<Tin, object>> fs2, IEnumerable<Tin> values)
			=> values.SelectMany(v => v == null ? fs1.Concat(fs2).Select(f => (object)null).ToArray() : fs1.Select(f => f(v)).Concat(fs2.Select(f => (object)f(v))).ToArray()).ToArray();

		#endregion item1 - item927
    }
}
