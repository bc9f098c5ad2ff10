/*
 * Marks this class as a MySQL migration for MySqlISDbContext; EF Core discovers it through the
 * DbContext and Migration attributes.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20190117082143_Initialize")]
    public partial class Initialize : Migration
    {
        /// <summary>
        /// The empty parameterless constructor lets EF Core create the migration by reflection.
        /// </summary>
        public Initialize()
        {
        }
    }
}
