/*
 * Treats two departments as equal when both are null, or when both are non-null with the same Id
 * string. The hash comes from Id so that it agrees with Equals, which lets Distinct in the
 * provider collapse repeated departments.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkDepartmentComparer : IEqualityComparer<WeChat4WorkDepartment>
    {
        public bool Equals(WeChat4WorkDepartment x, WeChat4WorkDepartment y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(WeChat4WorkDepartment obj) => obj.Id.GetHashCode();
    }
}
