/*
 * Seeds a single security provider named "local", enabled and with ordinal 0. The storage factory
 * returns this same producer for every environment.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class DefaultSecurityProviderProducer : IStorageProducer<SecurityProviderModel>
    {
        public IEnumerable<SecurityProviderModel> Produce()
        {
            return new[]
            {
                new SecurityProviderModel("local", "The built-in account management system provided by local identity service.")
                {
                    Enabled = true,
                    Ordinal = 0
                }
            };
        }
    }
}
