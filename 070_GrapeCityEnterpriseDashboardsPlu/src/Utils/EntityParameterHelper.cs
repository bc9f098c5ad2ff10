/*
 * Filters dataset parameters, keeping only those whose literal value holds no @{...} or #{...}
 * placeholder. It returns a new list and does not change the input.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    public static class EntityParameterHelper
    {
        /// <summary>
        /// Matches "@{...}" only when the "@" is not directly preceded by another "@", so "@@{x}"
        /// is not treated as a placeholder. The lazy ".+?" stops at the first "}" and requires at
        /// least one character inside the braces.
        /// </summary>
        private static Regex _userContextRegex = new Regex(@"(?<!@)@\{(.+?)\}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex _organizationContextRegex = new Regex(@"(?<!#)#\{(.+?)\}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        //DataSet Parameter 根据是否引用了上下文参数拆分
        public static List<IEntityParameter> GetNormalEntityParameters(IReadOnlyList<IEntityParameter> entityParameters)
        {
            // A null or empty input gives back this empty list, never null.
            List<IEntityParameter> parameters = new List<IEntityParameter>();
            if (entityParameters != null && entityParameters.Count > 0)
            {
                // Regex.IsMatch throws on a null string, so each parameter's LiteralValue must be
                // non-null.
                parameters = entityParameters.Where(p => !_userContextRegex.IsMatch(p.LiteralValue) && !_organizationContextRegex.IsMatch(p.LiteralValue)).ToList();
            }
            return parameters;
        }
    }
}
