/*
 * Database providers with explicit values 0 to 5, so stored or configured numbers keep their
 * meaning if the members are reordered.
 */
namespace GrapeCity.Enterprise.Identity.Database
{
    public enum ISDbProviders
    {
        Postgres = 0,

        SqlServer = 1,

        MySql = 2,

        Oracle = 3,

        /// <summary>
        /// kingbase
        /// </summary>
        Kingbase = 4,

        /// <summary>
        /// dm
        /// </summary>
        DM = 5
    }
}
