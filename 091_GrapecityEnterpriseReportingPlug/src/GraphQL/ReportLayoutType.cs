/*
 * Two internal report layout kinds, CPL and FPL, in the GraphQL namespace.
 */
namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL
{
    internal enum ReportLayoutType
    {
        CPL,
        FPL
    }
}
