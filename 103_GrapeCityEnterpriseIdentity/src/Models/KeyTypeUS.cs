/*
 * Key kinds numbered from 1: trial, perpetual and annual.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public enum KeyTypeUS
    {
        Trial = 1,
        Perpetual = 2,
        Annual = 3
    }
}
