/*
 * Compares task types by their UniqueType string. TaskType does not override Equals, so a
 * reference comparison would tell apart two objects that name the same type. Also defines the
 * built-in types, each a sealed singleton with a fixed UniqueType reached through Instance.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    public class TaskTypeEqualityComparer : IEqualityComparer<TaskType>
    {
        public bool Equals([AllowNull] TaskType x, [AllowNull] TaskType y)
        {
            // Two nulls are equal; a null and a non-null are not.
            if (x == null)
            {
                if (y != null) return false;
                else return true;
            }

            if (y == null)
                return false;

            // String == is ordinal and case-sensitive, so "rptexport" does not match RptExport.
            return x.UniqueType == y.UniqueType;
        }

        public int GetHashCode([DisallowNull] TaskType obj)
        {
            // Null hashes to 0, and equal UniqueType strings give equal hashes, so hashing agrees
            // with Equals.
            if (obj == null)
                return 0;

            return obj.UniqueType.GetHashCode();
        }
    }

    public sealed class RptExport : TaskType
    {
        /// <summary>
        /// The private constructor and the static Instance make this the only RptExport object; the
        /// other built-in types follow the same pattern.
        /// </summary>
        RptExport() { }
        public override string UniqueType => "RptExport";

        public static RptExport Instance
        {
            get
            {
                return _instance;
            }

        }

        static RptExport _instance = new RptExport();
    }

    public sealed class DatasetRefresh : TaskType
    {
        DatasetRefresh() { }
        public override string UniqueType => "DatasetRefresh";


        public static DatasetRefresh Instance
        {
            get
            {
                return _instance;
            }

        }

        static DatasetRefresh _instance = new DatasetRefresh();
    }

    public sealed class DatasetCleanup : TaskType
    {
        DatasetCleanup() { }
        public override string UniqueType => "DatasetCleanup";


        public static DatasetCleanup Instance
        {
            get
            {
                return _instance;
            }

        }

        static DatasetCleanup _instance = new DatasetCleanup();
    }

    public sealed class DashboardExport : TaskType
    {
        DashboardExport() { }
        public override string UniqueType => "DashboardExport";


        public static DashboardExport Instance
        {
            get
            {
                return _instance;
            }

        }

        static DashboardExport _instance = new DashboardExport();
    }

    public sealed class DataSourceExtract : TaskType
    {
        DataSourceExtract() { }
        public override string UniqueType => "DataSourceExtract";


        public static DataSourceExtract Instance
        {
            get
            {
                return _instance;
            }

        }

        static DataSourceExtract _instance = new DataSourceExtract();
    }
}
