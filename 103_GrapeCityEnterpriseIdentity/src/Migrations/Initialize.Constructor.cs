/*
 * Gives the EF Core migration class Initialize an explicit, empty public constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Empty body: only the base Migration constructor runs.
        /// </summary>
        public Initialize()
        {
        }
    }
}
