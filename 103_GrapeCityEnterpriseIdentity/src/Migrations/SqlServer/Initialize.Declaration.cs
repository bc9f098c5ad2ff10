using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class Initialize : Migration
    {
        
    }
}
