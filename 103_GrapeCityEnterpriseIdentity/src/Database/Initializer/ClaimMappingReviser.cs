/*
 * Adds the full_name claim mapping to an existing store when it is absent, then saves. If that
 * name is already present, Revise returns without writing, so repeated runs add nothing.
 */
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ClaimMappingReviser : IStorageReviser
    {
        private readonly ISDbContext _dbContext;

        public ClaimMappingReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <inheritdoc />
        public void Revise()
        {
            if (_dbContext.ClaimMappings.Any(c => c.Name == "full_name"))
                return;

            _dbContext.ClaimMappings.Add(new ClaimMappingModel("full_name", "FullName", true));
            _dbContext.SaveChanges();
        }
    }
}
