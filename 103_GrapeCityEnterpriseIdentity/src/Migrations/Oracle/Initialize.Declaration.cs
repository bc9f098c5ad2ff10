using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    public partial class Initialize : Migration
    {
    }
}
