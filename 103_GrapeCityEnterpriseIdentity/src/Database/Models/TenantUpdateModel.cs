/*
 * Defines the request shapes for updating and creating a tenant, and the tenant business model.
 * TenantBizModel copies a TenantModel's fields and may carry property values. GetTenantClaims
 * turns the tenant's id, name, path and property values into claims whose types start with
 * "tenant$".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.AspNetCore.Http;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class TenantUpdateModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public List<TenantPropValueBizModel> Props { get; set; }
    }

    public class TenantCreateModel : TenantUpdateModel
    {
        public string ParentTenantId { get; set; }
    }

    public class TenantBizModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public string Path { get; set; }

        public string ParentTenantId { get; set; }

        public int Order { get; set; }

        public DateTime CreateTime { get; set; }

        public List<TenantPropValueBizModel> Props { get; set; }

        public TenantBizModel()
        {
            Props = new List<TenantPropValueBizModel>();
        }

        public TenantBizModel(TenantModel tenant, IEnumerable<TenantPropValueBizModel> tenantPropValues = null) : this()
        {
            Id = tenant.Id;
            Name = tenant.Name;
            Description = tenant.Description;
            Enabled = tenant.Enabled;
            Path = tenant.Path;
            ParentTenantId = tenant.ParentTenantId;
            Order = tenant.Order;
            CreateTime = tenant.CreateTime;

            // Passing no values leaves Props null, replacing the empty list from the default
            // constructor. TenantModel.ToBizModel takes this path.
            Props = tenantPropValues != null ? tenantPropValues.ToList(): null;
        }

        public IEnumerable<Claim> GetTenantClaims()
        {
            var claims = new List<Claim>
            {
                new Claim("tenant$id", Id),
                new Claim("tenant$name", Name),
                new Claim("tenant$path", Path),
            };

            // When Props is null or empty, only the three fixed claims are returned.
            if (!Props.IsNullOrEmpty())
            {
                // Each property adds one claim per distinct non-empty value, typed "tenant$" plus
                // the property name. A property with no values adds one claim with an empty value.
                // A property whose values are all empty adds none. For example, values ["a", "a",
                // ""] on a property named dept give one claim, tenant$dept = a.
                var propClaims = Props.SelectMany(p =>
                {
                    if (!p.Values.IsNullOrEmpty())
                    {
                        return p.Values.Where(v => !string.IsNullOrEmpty(v)).Distinct().Select(v => new Claim($"tenant${p.Name}", v));
                    }
                    else
                    {
                        return new[] { new Claim($"tenant${p.Name}", string.Empty) };
                    }
                });
                claims.AddRange(propClaims);
            }
            return claims;
        }
    }
}
