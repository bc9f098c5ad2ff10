/*
 * Registers an OpenAPI document named "pv1" with Swashbuckle and serves both its JSON and the
 * Swagger UI under "swagger/portal". The two extension methods must agree on naming: the UI
 * endpoint path is the route template filled in with the "pv1" document name. On every request for
 * the JSON, a filter checks the caller's role, and callers who are not authenticated admins get a
 * document with no paths or info.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using GrapeCity.Enterprise.Identity.Database.Initializer;

namespace Grapecity.Portal.Services
{
    /// <summary>
    /// Swagger 扩展方法
    /// </summary>
    static class SwaggerService
    {
        /// <summary>
        /// Swagger Service 配置
        /// </summary>
        /// <param name="services"><see cref="IServiceCollection" /></param>
        public static void SetupSwaggerGen( this IServiceCollection services )
        {
            services.AddSwaggerGen( options =>
            {
                options.SwaggerDoc( "pv1", new OpenApiInfo
                {
                    Title = "Cyravex Portal Api",
                    Version = "v1.6"
                } );
                // Full type names serve as schema ids, so two types with the same short name in
                // different namespaces do not produce conflicting ids.
                options.CustomSchemaIds( x => x.FullName );

            } );
        }

        /// <summary>
        /// Swagger UI 配置
        /// </summary>
        /// <param name="app"></param>
        public static void UseSwaggerAndSwaggerUI( this IApplicationBuilder app )
        {
            app.UseSwagger( s =>
            {
                s.RouteTemplate = "swagger/portal/{documentName}/swagger.json";
                // Pre-serialize filters run on each request just before the document is written,
                // so the result can differ per user.
                s.PreSerializeFilters.Add( ( swaggerDoc, httpRequest ) =>
                {
                    var httpContext = httpRequest.HttpContext;
                    var user = httpContext?.User;
                    if( !IsAdmin( user ) )
                    {
                        swaggerDoc.Paths = null;
                        swaggerDoc.Info = null;
                    }
                } );
            } );
            app.UseSwaggerUI( s =>
            {
                // This path is the route template above with {documentName} replaced by "pv1", the
                // name given in SwaggerDoc.
                s.SwaggerEndpoint( "/swagger/portal/pv1/swagger.json", "Cyravex Portal Api v1.6" );
                s.RoutePrefix = "swagger/portal";
            });
        }

        private static bool IsAdmin(System.Security.Claims.ClaimsPrincipal user)
        {
            // A missing user or an anonymous identity is rejected before any role lookup.
            if(user==null ||!user.Identity.IsAuthenticated)
            {
                return false;
            }
            return user.IsInRole(RoleStorageConsts.RoleAdmin.Name);
        }

    }
}
