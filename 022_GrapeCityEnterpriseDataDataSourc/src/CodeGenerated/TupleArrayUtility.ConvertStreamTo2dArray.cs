/*
 * Maps each item of a sequence to an object array holding one value per selector, in selector
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static  class TupleArrayUtility
	{
		/// <summary>
		/// Lazy: selectors run only when the result is enumerated. With selectors (a, b, c), item x
		/// becomes [a(x), b(x), c(x)].
		/// </summary>
		public static IEnumerable<object[]> ConvertStreamTo2dArray<Tin>(this IEnumerable<Tin> en, params Func<Tin, object>[] f)
	{
		// Two to eight selectors use fixed-size array literals; other counts, zero and one
		// included, take the general path.
		switch (f.Count())
		{
		case 2:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r)
			});
		case 3:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r)
			});
		case 4:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r),
				f[3](r)
			});
		case 5:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r),
				f[3](r),
				f[4](r)
			});
		case 6:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r),
				f[3](r),
				f[4](r),
				f[5](r)
			});
		case 7:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r),
				f[3](r),
				f[4](r),
				f[5](r),
				f[6](r)
			});
		case 8:
			return en.Select<Tin, object[]>((Tin r) => new object[]
			{
				f[0](r),
				f[1](r),
				f[2](r),
				f[3](r),
				f[4](r),
				f[5](r),
				f[6](r),
				f[7](r)
			});
		default:
		{
			// The copy keeps later changes to the caller's array out of this path.
			List<Func<Tin, object>> f2 = f.ToList<Func<Tin, object>>();
			// With zero selectors each item yields an empty array.
			return en.Select<Tin, object[]>((Tin r) => f2.Select((Func<Tin, object> g) => g(r)).ToArray());
		}
		}
	}
	}
}
