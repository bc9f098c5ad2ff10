/*
 * Exposes language-resource documents (document type "lr") to GraphQL as a "LanguageResource" type
 * whose "languages" field reads the document's attachment and returns its language entries. Each
 * entry resolves through LanguageResourceInfoType to a name and a list of key/value pairs, which
 * ValuesInfoType then exposes. Both list fields take an optional comma-separated argument that
 * narrows the stored list. When the argument is omitted, the whole stored list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GraphQL.Types;
using static Grapecity.Enterprise.Server.GraphQL.ResolveFieldContextExtension;

namespace Belrovan.SharedResources.Plugin.GraphQL;
internal class LanguageResourceType : DocumentExtensionType
{
    public LanguageResourceType(IComplexGraphType documentType) : base(documentType)
    {
        Name = "LanguageResource";
        // Only envelopes holding a Document whose DocumentType is exactly "lr" resolve to this
        // type; a null Value fails the test rather than throwing.
        IsTypeOf = obj => obj is GrapeCity.Enterprise.Storage.Facade.Envelope<Document> envelope
            && envelope.Value?.DocumentType == "lr";
        Field<ListGraphType<LanguageResourceInfoType>>("languages",
          arguments: new QueryArguments(
              new QueryArgument<StringGraphType> { Name = "lngs", Description = "language items." }),
          resolve: (context) => 
          {
           var queryContext = context.GetQueryContext();
           var documentSession = queryContext.StorageSession;
           var attachmentId = context.Source.AttachmentId;
           // The "lngs" argument is optional, so this value is null when the caller omits it, and
           // the unfiltered list is returned.
           var languageNames = context.Arguments["lngs"].Value;
           var lngList = new List<string>();
           // The attachment is deserialized as a LanguageResource, and the source document's
           // AttachmentId selects which attachment is read.
           var languageResource = documentSession.GetAttachmentContentById<Document,LanguageResource>(attachmentId);
           var languages = languageResource.languagesList;
           if (languageNames != null)
           {
               // The split does not trim and keeps empty entries, and matching is exact and
               // case-sensitive: "en,fr" keeps "en" and "fr", but "en, fr" yields " fr", which
               // matches no "fr" entry.
               lngList = new List<string>(languageNames.ToString().Split(',', StringSplitOptions.None));
               // Output order follows the stored list, not the argument, and naming a language
               // twice still returns it once.
               languages = languageResource.languagesList.Where(item => lngList.Contains(item.Name)).ToList();
           }
           return languages;
           }

        );
    }
}
internal class LanguageResourceInfoType : ObjectGraphType<Languages>
{
    public LanguageResourceInfoType()
    {
       Field<StringGraphType>("name",
            description: "language name",
            resolve: (context) =>
           {
            return context.Source.Name;
          }
         );
       Field<ListGraphType<ValuesInfoType>>("values",
            description: "language resouce values",
            arguments: new QueryArguments(
                new QueryArgument<StringGraphType> { Name = "keys", Description = "keys, split by comma" }),
            resolve: (context) =>
           {
            // With "keys" as "title,footer", only values whose Key equals "title" or "footer"
            // exactly are returned, in stored order.
            var keys = context.Arguments["keys"].Value;
            if (keys == null)
            {
                return context.Source.Values;
            }
            var keyList = new List<string>(keys.ToString().Split(",", StringSplitOptions.None));
            return context.Source.Values.Where(item => keyList.Contains(item.Key)).ToList();
          }
         );
    }
}

    internal class ValuesInfoType : ObjectGraphType<LanguageValue>
    {
      public ValuesInfoType()
      {
        Field<StringGraphType>("key",
             description: "language Key",
             resolve: (context) =>
            {
             return context.Source.Key;
           }
          );
      Field<StringGraphType>("value",
             description: "language value",
             resolve: (context) =>
            {
             return context.Source.Value;
           }
          );
      }
    }
