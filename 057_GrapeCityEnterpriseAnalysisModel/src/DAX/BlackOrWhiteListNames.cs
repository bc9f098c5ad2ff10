/*
 * Exposes one static, mutable list of function names, created empty.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public static class BlackOrWhiteListNames
    {
        public static readonly List<string> FunctionBlackList = new List<string>() { };
    }
}
