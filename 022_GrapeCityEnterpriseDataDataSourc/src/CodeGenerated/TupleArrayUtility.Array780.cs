/*
 * Builds a function that turns one input row into a 780-element object array, with each slot
 * filled by the getter at the same index.
 */
#pragma warning disable
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> BuildTupleGetter<Tin>(List<Func<Tin, object>> mExpList)
        {
            return r =>
            {
                var resObj = new object[780];
                for (int i = 0; i < resObj.Length; i++)
                {
                    // mExpList needs at least 780 getters; a shorter list throws here, and any
                    // extra getters are never called.
                    resObj[i] = mExpList[i](r);
                }
                return resObj;
            };
        }
    }
}
