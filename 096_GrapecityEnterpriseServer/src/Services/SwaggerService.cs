/*
 * Configures Swagger for the server API. SetupSwaggerGen registers an OpenAPI document named sv1
 * during service registration, and UseSwaggerAndUI, when EnableSwagger is on, serves that document
 * and its UI under swagger/server. Any caller who is not an authenticated administrator receives
 * the document emptied, and enums are described by their names.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// SwaggerService
    /// </summary>
    static class SwaggerService
    {
        public static void SetupSwaggerGen(this IServiceCollection services)
        {
            services.AddSwaggerGen(options =>
            {
                // The name sv1 fills {documentName} in the route below, giving
                // swagger/server/sv1/swagger.json.
                options.SwaggerDoc("sv1", new OpenApiInfo { Title = "Server Api", Version = "v1.6" });
                options.SchemaFilter<EnumSchemaFilter>();
                // Full type names as schema ids keep two types with the same short name in
                // different namespaces from clashing.
                options.CustomSchemaIds(x => x.FullName);
                // Actions returning FileContentResult are described as binary strings.
                options.MapType<Microsoft.AspNetCore.Mvc.FileContentResult>(() => new OpenApiSchema { Type = "string", Format = "binary" });
            });
            // Makes schema generation follow the Newtonsoft.Json serializer settings.
            services.AddSwaggerGenNewtonsoftSupport();
        }

        /// <summary>
        /// enum type filter
        /// </summary>
        private class EnumSchemaFilter : ISchemaFilter
        {
            /// <summary>
            /// filter type and property
            /// </summary>
            /// <param name="model">OpenApiSchema object</param>
            /// <param name="context">Enum type property.</param>
            public void Apply(OpenApiSchema model, SchemaFilterContext context)
            {
                if (context.Type.IsEnum)
                {
                    // Enums are shown as strings whose allowed values are the member names,
                    // replacing any numeric values already generated.
                    model.Type = "string";
                    model.Enum.Clear();
                    Enum.GetNames(context.Type).ToList().ForEach(n => model.Enum.Add(new OpenApiString(n)));
                }
            }
        }

        public static void UseSwaggerAndUI(this IApplicationBuilder app, IConfiguration configuration)
        {
            // A missing setting reads as false, so Swagger stays off unless enabled.
            bool enableSwagger = configuration.GetValue<bool>(ConfigurationKeys.EnableSwagger);
            if (enableSwagger)
            {
                string pathBase = "";
                if (!string.IsNullOrEmpty(configuration["PathBase"]))
                {
                    // Slashes are trimmed; the value only decides which endpoint form is used
                    // below.
                    pathBase = configuration["PathBase"].Trim('/');
                }

                app.UseSwagger(s =>
                {
                    s.RouteTemplate = "swagger/server/{documentName}/swagger.json";
                    // 只有 administrator 角色才能访问 swagger.json
                    s.PreSerializeFilters.Add((swaggerDoc, httpRequest) =>
                    {
                        ClaimsPrincipal user = httpRequest.HttpContext.User;
                        // This check runs on each request for swagger.json, after the document is
                        // built and before it is written.
                        if (user == null || !user.Identity.IsAuthenticated || !user.IsInRole("administrator"))
                        {
                            // 如果不是管理员Api文档内容清空
                            swaggerDoc.Paths = null;
                            swaggerDoc.Info = null;
                        }
                    });
                });
                // With no path base the absolute path is used. Otherwise the relative form
                // resolves against the UI page under swagger/server/, so the request keeps
                // whatever prefix the page was loaded under.
                app.UseSwaggerUI(s =>
                {
                    // 设置静态资源相对路径问题
                    s.SwaggerEndpoint(
                        string.IsNullOrEmpty(pathBase) ? "/swagger/server/sv1/swagger.json" : "./sv1/swagger.json",
                        "Server Api v1.6");

                    s.RoutePrefix = "swagger/server";
                    s.DisplayOperationId();
                });
            }
        }
    }
}
