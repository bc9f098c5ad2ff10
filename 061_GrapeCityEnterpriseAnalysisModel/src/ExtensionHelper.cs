/*
 * Holds the name sanitizing shared by the builders: reserved characters in table and column names
 * are replaced with underscores, and ProcessColumn runs a list of column actions in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public static class ExtensionHelper
    {
        public static void ProcessColumn(List<Action<Column>> actions, Column column)
        {
            // A null actions list makes i < actions?.Count false, so nothing runs.
            for (var i = 0; i < actions?.Count; i++)
            {
                actions[i].Invoke(column);
            }
        }

        static readonly char _repalcedChar = '_';
        static readonly char[] _reservedKeywords = new char[] { '.', '[', ']', '\'' };

        public static string TrimReservedKeywordsForWaxEngine(this string str)
        {
            // Null and empty strings are returned as they are.
            if(string.IsNullOrEmpty(str))
            {
                return str;
            }
            var stringBuilder = new StringBuilder();
            // Each '.', '[', ']' or single quote becomes '_' and the length is unchanged, e.g.
            // "Sales.[Amt]" becomes "Sales__Amt_".
            for (var i= 0; i < str.Length; ++i)
            {
                var c = str[i];
                if (_reservedKeywords.Contains(c))
                {
                    c = _repalcedChar;
                }

                stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Mutates the given column; this is the only action ColumnExtension.ProcessColumn runs.
        /// </summary>
        public static Action<Column> TrimReversedKeywordsAction = new Action<Column>(column=> 
        {
            column.TableName = TrimReservedKeywordsForWaxEngine(column.TableName);
            column.ColumnId = TrimReservedKeywordsForWaxEngine(column.ColumnId);
        });
    }
}
