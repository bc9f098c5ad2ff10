// Stand-in for MonetDB's reading of date and timestamp literals with a negative year, such as the
// COT null marker timestamp '-1-1-1' (1 January of year 1 BC, the day the COT date writers emit
// for a null with defaults on): PostgreSQL takes no sign on a year, so the literal is handed on in
// its BC form, the same day.
using System.Text.RegularExpressions;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal static class MonetDbDateLiterals
    {
        private static readonly Regex NegativeYear = new Regex(@"\b(date|timestamp)(\s*)'-(\d+)-(\d+)-(\d+)([^']*)'", RegexOptions.IgnoreCase);

        public static string Translate(string sql) => NegativeYear.Replace(sql, m =>
            $"{m.Groups[1].Value}{m.Groups[2].Value}'{int.Parse(m.Groups[3].Value):D4}-{int.Parse(m.Groups[4].Value):D2}-{int.Parse(m.Groups[5].Value):D2}{m.Groups[6].Value} BC'");
    }
}
