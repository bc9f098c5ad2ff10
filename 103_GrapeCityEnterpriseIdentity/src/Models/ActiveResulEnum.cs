/*
 * Three outcomes: succeeded, failed, or an offline operation is needed.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public enum ActiveResulEnum
    {
        Succeed,
        Failed,
        NeedOfflineOperation
    }
}
