/*
 * Declares an Entity Framework Core migration for the MySQL identity context; its migration
 * attribute holds the timestamped id that orders it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    [DbContext(typeof(GrapeCity.Enterprise.Identity.Database.MySqlISDbContext))]
    [Migration("20220407024649_AddCustomVisualLicenseModel")]
    public partial class AddCustomVisualLicenseModel : Migration
    {
        /// <summary>
        /// Entity Framework Core creates migrations through a parameterless constructor, and this
        /// one sets nothing.
        /// </summary>
        public AddCustomVisualLicenseModel()
        {
        }
    }
}
