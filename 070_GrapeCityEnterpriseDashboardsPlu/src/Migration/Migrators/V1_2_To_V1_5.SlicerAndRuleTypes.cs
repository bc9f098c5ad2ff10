/*
 * Holds the numeric codes for this migrator: slicer type constants in a nested static class and a
 * rule type enum with fixed values from 0 to 7.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_2_To_V1_5 : DocumentMigratorBase
{
    // SlicerType 数值：
    //   - 10: Exact (精确匹配)
    //   - 20: Range (范围筛选)
    //   - 21: Greater
    //   - 22: Less
    //   - 30: StartWith (从...开始)
    //   - 31: EndWith (以...结束)
    //   - 32: Contain (包含)
    private static class SlicerTypes
    {
        /// <summary>
        /// Codes are grouped by tens: 10 is exact match, 20 to 22 are range comparisons, and 30 to
        /// 32 are text matches.
        /// </summary>
        public const int EXACT = 10;
        public const int RANGE = 20;
        public const int GREATER = 21;
        public const int LESS = 22;
        public const int STARTWITH = 30;
        public const int ENDWITH = 31;
        public const int CONTAIN = 32;
    }

    /// <summary>
    /// Each member has an explicit value, so reordering members does not change the integers.
    /// </summary>
    private enum RulesType
    {
        Equal = 0, NotEqual = 1, Greater = 2, EqualOrGreater = 3, Less = 4, EqualOrLess = 5, Between = 6, NotBetween = 7
    }
}
