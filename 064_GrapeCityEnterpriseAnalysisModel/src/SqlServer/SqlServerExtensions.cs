/*
 * Adjusts the milliseconds of a DateTime near the top of each second before a SQL Server literal
 * is written. Every other field, and the Kind, is kept.
 */
using System;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqlServer
{
    internal static class SqlServerExtensions
    {
        public static DateTime MsSqlRound(this DateTime value)
        {
            //sql 的毫秒只有0，3，7数，所以大致按三进位
            int messecond = value.Millisecond;

            // For example, 996 becomes 997, 992 becomes 993 and 991 becomes 990. Values up to 990
            // are left as they are.
            if (messecond >= 995)
                messecond = 997;
            else if (messecond >= 992)
                messecond = 993;
            else if (messecond == 991)
                messecond = 990;
            if (messecond != value.Millisecond)
                value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, messecond, value.Kind);
            return value;
        }
    }
}
