/*
 * Carries one language entry as plain data: its code, a flag for whether it is built in, and the
 * name shown for it, with no logic of its own.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.AspNetCore.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using CommonModels = GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class CustomLanguage
    {
        public string LanguageCode { get; set; }
        public bool IsBuiltin { get; set; }
        public string DisplayName { get; set; }
    }
}
