/*
 * Provides an empty abstract base for document GraphQL schemas, plus helpers that read the
 * licensed plugins from the service provider. One helper flattens the plugins' document types into
 * an immutable list. Another builds a predicate matching documents whose type belongs to any
 * plugin resource collection.
 */
using GraphQL.Types;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public abstract class GraphQlDocumentSchema : Schema 
    {
        protected GraphQlDocumentSchema()
        {
            
        }
    }

    internal static partial class GraphqlImpl
    {
        public static IReadOnlyCollection<Plugins.DocumentType> GetKnownDocumentTypes(IServiceProvider services)
        {
            var plugins = services.GetRequiredService<ILicensedPlugins>();
            // The list keeps plugin order, and a type declared by two plugins appears twice.
            return plugins.SelectMany(m => m.DocumentTypes).ToImmutableList();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public static Expression<Func<Envelope<Document>, bool>> IsResource(IServiceProvider services)
        {
            // Names are upper-cased here and in the predicate, so matching ignores case, e.g. a
            // stored "report" matches a registered "Report". The set is built once per call and
            // captured by the returned expression.
            var resourceTypes = services.GetService<ILicensedPlugins>()
                .SelectMany(p => p.ResourceCollections)
                .SelectMany(r => r.DocumentTypes)
                .Select(t => t.ToUpper())
                .ToHashSet();

            return envelope => resourceTypes.Contains(envelope.Value.DocumentType.ToUpper());
        }
    }
}
