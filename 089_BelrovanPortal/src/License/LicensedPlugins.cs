/*
 * Bit flags, so plugins can be combined: Dashboard | Report equals 3.
 */
using System;

namespace Belrovan.Portal.License
{
    [Flags]
    public enum LicensedPlugins
    {
        None = 0,
        Dashboard = 1,
        Report = 2,
    }
}
