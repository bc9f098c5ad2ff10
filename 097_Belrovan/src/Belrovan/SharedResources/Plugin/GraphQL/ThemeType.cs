/*
 * Exposes theme documents (document type "theme") to GraphQL as a "Theme" type with two fields.
 * The "info" field loads the theme's attachment through GetThemeContent, parses it with
 * ThemeDescriber and maps the result through ThemeInfoType. The "isDefault" field compares the
 * theme id with the configured default theme id. GetThemeContent turns missing ids, documents and
 * attachments into exceptions with readable messages, so a query reports why a theme could not be
 * loaded.
 */
using System;
using System.IO;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using static Grapecity.Enterprise.Server.GraphQL.ResolveFieldContextExtension;

namespace Belrovan.SharedResources.Plugin.GraphQL;

internal class ThemeType : DocumentExtensionType
{
    public ThemeType(IComplexGraphType documentType) : base(documentType)
    {
        Name = "Theme";
        IsTypeOf = obj =>
            obj is GrapeCity.Enterprise.Storage.Facade.Envelope<Document> envelope && envelope.Value?.DocumentType == "theme";

        Field<ThemeInfoType>("info", resolve: (context) =>
        {
            var queryContext = context.GetQueryContext();
            // The session comes from the request's service provider rather than the query
            // context's StorageSession.
            var documentSession = queryContext.Services.GetRequiredService<IExecuteSession>();
            var themeId = context.Source.Id;
            // The stream is disposed when the resolver returns, so Describe must finish reading it
            // before returning.
            using var attachmentContentStream = GetThemeContent(documentSession, themeId);
            return ThemeDescriber.Describe(attachmentContentStream);
        });
        Field<BooleanGraphType>("isDefault", resolve: (context) =>
        {
            var queryContext = context.GetQueryContext();
            var configService = queryContext.Services.GetService(typeof(IConfigurationService)) as IConfigurationService;
            // Plain string equality is used, so the id must match the configured value exactly,
            // including case.
            return configService["portal:DocumentTheme:defaultThemeId"] == context.Source.Id;
        });
    }
    /// <summary>
    /// Each Theme property is published as a field named after the property, with no custom
    /// resolver.
    /// </summary>
    internal class ThemeInfoType : ObjectGraphType<Theme>
    {
        public ThemeInfoType()
        {
         Field(expression: x => x.Accent1);
         Field(expression: x => x.Accent2);
         Field(expression: x => x.Accent3);
         Field(expression: x => x.Accent4);
         Field(expression: x => x.Accent5);
         Field(expression: x => x.Accent6);
         Field(expression: x => x.Light1);
         Field(expression: x => x.Light2);
         Field(expression: x => x.Dark1);
         Field(expression: x => x.Dark2);
         Field(expression: x => x.Hyperlink);
         Field(expression: x => x.HyperlinkFollowed);
         Field(expression: x => x.ScrollbarThumb);
         Field(expression: x => x.ScrollbarTrack);
         Field(expression: x => x.MinorFontFamily);
         Field(expression: x => x.MajorFontFamily);
         Field(expression: x => x.MajorFontStyle);
         Field(expression: x => x.MinorFontStyle);
         Field(expression: x => x.MajorFontSize);
         Field(expression: x => x.MinorFontSize);
         Field(expression: x => x.MajorFontWeight);
         Field(expression: x => x.MinorFontWeight);
         Field(expression: x => x.MajorFontName);
         Field(expression: x => x.MinorFontName);
        }
    }
  internal static Stream GetThemeContent(IStorageSession documentSession, string themeId)
  {
      // This local function captures themeId, so both the null-content path and the
      // attachment-exception path produce the same message.
      Exception AttachmentNotFound()
      {
          return new Exception("Attachment for report with id '" + themeId + "' is not found.");
      }
      // Blank or whitespace ids are rejected before any storage call is made.
      if (string.IsNullOrWhiteSpace(themeId))
      {
          throw new Exception("Theme id is null or empty");
      }
      try
      {
          var themeContent = documentSession.GetAttachmentContent<Document>(themeId);
          // A null content stream is reported the same way as a missing attachment.
          return themeContent ?? throw AttachmentNotFound();
      }
      catch (EntityNotFoundException)
      {
          // A missing theme document is reported separately from a missing attachment.
          throw new Exception("Theme with id '" + themeId + "' is not found.");
      }
      catch (AttachmentNotFoundException)
      {
          throw AttachmentNotFound();
      }
  }
}
