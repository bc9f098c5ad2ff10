using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20190117082143_Initialize")]
    public partial class Initialize : Migration 
    {
    }
}
