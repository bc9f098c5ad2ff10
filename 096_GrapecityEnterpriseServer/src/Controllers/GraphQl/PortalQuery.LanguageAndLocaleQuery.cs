/*
 * Builds a document query that carries localized file-extension and document-type rows for the
 * requested language, so that results can be ordered by those localized values. The order-by parts
 * decide which locale tables get joined. The language code is normalized first so that it matches
 * the stored locale keys. The same file also defines a simple language descriptor.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Helpers;
using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery: ObjectGraphType
    {
        public class Language
        {
            public string Name { get; set; }
            public string LanguageCode { get; set; }
            public string SupportModules { get; set; }

            /// <summary>
            /// When no module list is passed, SupportModules defaults to "All".
            /// </summary>
            public Language(string name, string languageCode, string supportModules = "All")
            {
                Name = name;
                LanguageCode = languageCode;
                SupportModules = supportModules;
            }
        }

        public partial class LocaleDocEnvWrapper
        {
            /// <summary>
            /// Matches on the order-by parts by substring, so "extName" counts as "ext" and a part
            /// like "context" also counts.
            /// </summary>
            public static IQueryable<LocaleDocEnvWrapper> GenerateQuery(string lng, IStorageSession session,
                IQueryable<DocEnvWrapper> documents, IEnumerable<string> orderByParts)
            {
                // The join keys below compare this value with the stored Lng, so it must be
                // corrected before any key is built.
                lng = LocaleMigrateHelper.CorrectLng(lng);

                if (orderByParts.Any(p => p.Contains("ext")))
                {
                    // With both "ext" and "type" present, both locale tables are joined. These are
                    // inner joins, so a document with no locale row for this language in either
                    // table is dropped from the results.
                    if (orderByParts.Any(p => p.Contains("type")))
                    {
                        return documents.Join(session.Query<DocExtLocale>(), doc => new
                            { lng = lng, ext = doc.Env.Value.FileExt },
                            (extLocale) => new { lng = extLocale.Value.Lng, ext = extLocale.Value.Ext }, (doc, extLocale) => new
                            { doc, extLocale }).Join(session.Query<DocTypeLocale>(), docExt => new
                            { lng = lng, type = docExt.doc.Env.Value.DocumentType }, (typeLocale) => new
                            { lng = typeLocale.Value.Lng, type = typeLocale.Value.Type }, (docExt, typeLocale) => new LocaleDocEnvWrapper()
                        {
                            EnvWrapper = docExt.doc,
                            DocExtLocale = docExt.extLocale,
                            DocTypeLocale = typeLocale
                        });
                    }
                }

                // This is reached only when "ext" is present without "type", because the case with
                // both has already returned.
                if (orderByParts.Any(p => p.Contains("ext")))
                {
                    return documents.Join(session.Query<DocExtLocale>(), doc => new
                            { lng = lng, ext = doc.Env.Value.FileExt },
                        (extLocale) => new { lng = extLocale.Value.Lng, ext = extLocale.Value.Ext },
                        (doc, extLocale) => new LocaleDocEnvWrapper() { EnvWrapper = doc, DocExtLocale = extLocale });
                }

                if (orderByParts.Any(p => p.Contains("type")))
                {
                    return documents.Join(session.Query<DocTypeLocale>(), doc => new
                            { lng = lng, type = doc.Env.Value.DocumentType }, (typeLocale) =>
                            new { lng = typeLocale.Value.Lng, type = typeLocale.Value.Type },
                        (doc, typeLocale) => new LocaleDocEnvWrapper() { EnvWrapper = doc, DocTypeLocale = typeLocale });
                }

                // No sorting needs locale data, so no join is made and DocExtLocale and
                // DocTypeLocale stay unset.
                return documents.Select(d => new LocaleDocEnvWrapper() { EnvWrapper = d });
            }
        }
    }
}
