/*
 * Moves file-held license data into the database. It loads saved license items through
 * OldLicenseAccesser. If there are none, it logs and returns. If there are items but no machine
 * identity can be read from the file, it logs a critical message and returns. Otherwise it clears
 * the file license, stores the machine identity under the machine key, and saves each item that
 * has an installation date.
 */
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal class CNLicenseInitializer
    {
        internal static void Initialize(ISDbContext dbContext, ILogger logger)
        {
            OldLicenseAccesser accesser = new OldLicenseAccesser();
            var olds = accesser.LoadSavedLicenseItems();

            // is none, return
            if (!olds.Any())
            {
                logger?.LogInformation("No necessay initialization migration.");
                return;
            }

            var identity = accesser.GetMachineIdentityFromFile();
            if (string.IsNullOrEmpty(identity))
            {
                logger?.LogCritical("Initialization migration failed, id not found.");
                return;
            }

            try
            {
                // 1. save machine id into database.
                accesser.ClearFileLicense();

                LicenseStorageHelper.CreateAndSaveMachineOrClusterIdentity(dbContext, identity, IdentityKeys.MachineIdentityKey);

                // 2.  lic saved into database
                foreach (var item in olds)
                {
                    // A missing date skips only this item; the loop carries on with the rest.
                    if (!item.InstallationDate.HasValue)
                    {
                        logger?.LogError("Initialization migration failed, date loading failed.");
                        continue;
                    }

                    LicenseStorageHelper.SaveLicenseItem(dbContext, item.Key, item.Content, item.InstallationDate.Value, LicenseStorageServiceCN.FuncGetKeyIdentiy);
                }

                logger?.LogInformation("Initialization migration finished.");
            }
            catch (Exception ex)
            {
                logger?.LogCritical(ex, "Initialization migration failed.");
                // interrupt application
                throw;
            }
        }
    }
}
