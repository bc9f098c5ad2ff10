/*
 * Registers the Swagger JSON endpoint and UI. Per request, it empties the document's paths and
 * info unless the caller is an authenticated admin.
 */
namespace GrapeCity.Enterprise.Identity.Services
{
    using GrapeCity.Enterprise.Identity.Database.Initializer;
    using Microsoft.AspNetCore.Builder;
    using Swashbuckle.AspNetCore.Swagger;

    public static class SwaggerService
    {
        public static void UseSwaggerAndSwaggerUI(this IApplicationBuilder app)
        {

            app.UseSwagger(s =>
            {
                // Runs for every request before the document is serialized. Nulling Paths and Info
                // means anonymous or non-admin callers receive a document listing no operations.
                s.PreSerializeFilters.Add((swaggerDoc, httpRequest) =>
                {
                    // Filters swagger API Resource information
                    var user = httpRequest.HttpContext.User;
                    if (user == null || !user.Identity.IsAuthenticated || !user.IsInRole(RoleStorageConsts.RoleAdmin.Name))
                    {
                        swaggerDoc.Paths = null;
                        swaggerDoc.Info = null;
                    }
                });
            });
            app.UseSwaggerUI(s =>
            {
                s.SwaggerEndpoint($"/swagger/v1/swagger.json", "IdentityServiceApi v1");
            });
        }
    }
}
