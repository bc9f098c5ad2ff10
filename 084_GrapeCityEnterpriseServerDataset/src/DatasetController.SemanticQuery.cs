using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Server.Semantic.Execution;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using static Grapecity.Enterprise.Server.Dataset.SemanticViewModels;

namespace Grapecity.Enterprise.Server.Dataset
{
    partial class DatasetController
    {
        /// <summary>
        /// Runs a semantic query on the model in the given attachment and streams its rows with the
        /// aggregate function of each field.
        /// </summary>
        private IActionResult ExecuteSemanticQuery(string attachmentId, string semanticQuery, DataEndpointQueryModel.Semantic model,
            IExecuteSession session, IModelEditorApi modelApi)
        {
            var connection = SemanticProviderFactoryManager.CreateConnection("attachId=" + attachmentId, session, modelApi.GetUserContextProperties());
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = semanticQuery;
            var reader = ExecuteWithParameter(command, model.Parameters);
            return GenerateNetStream(reader, GetAggregateDataProvider(session, attachmentId), () =>
            {
                reader.Dispose();
                command.Dispose();
                connection.Dispose();
            });
        }

        /// <summary>
        /// The aggregate function of each field the semantic query returns.
        /// </summary>
        private IActionResult GetSemanticAggregateFunctions(string attachmentId, string semanticQuery, IExecuteSession session, IModelEditorApi modelApi)
        {
            var aggregateProvider = GetAggregateDataProvider(session, attachmentId);
            using var connection = SemanticProviderFactoryManager.CreateConnection("attachId=" + attachmentId, session, modelApi.GetUserContextProperties());
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = semanticQuery;
            using var reader = command.ExecuteReader();
            var functions = Enumerable.Range(0, reader.FieldCount)
                .Select(i => new KeyValuePair<string, AggregateFunction>(reader.GetName(i), aggregateProvider.GetAggregateFunction(reader.GetName(i))))
                .ToList();
            return new JsonResult(functions);
        }

        /// <summary>
        /// An aggregate attribute's function is the function its expression applies (Sum, Count…);
        /// fields are matched to attributes by name, the last part of a dotted field name without its
        /// brackets.
        /// </summary>
        private static IAggregateDataProvider GetAggregateDataProvider(IStorageSession session, string attachmentId)
        {
            SemanticModel semanticModel;
            using (var stream = session.GetAttachmentContentById<Document>(attachmentId))
            {
                semanticModel = new SemanticModelDefinition(stream).Model;
            }
            var functions = new Dictionary<string, AggregateFunction>();
            foreach (var attribute in semanticModel.Entities.SelectMany(e => e.Attributes).SelectMany(a => a.Variations.Prepend(a)).Where(a => a.IsAggregate && a.Name != null))
            {
                functions.TryAdd(attribute.Name, AggregateFunctions.Parse((attribute.Expression?.Node as FunctionNode)?.FunctionName));
            }
            return new AttributeAggregateDataProvider(functions);
        }

        private sealed class AttributeAggregateDataProvider : IAggregateDataProvider
        {
            private readonly Dictionary<string, AggregateFunction> _functions;

            public AttributeAggregateDataProvider(Dictionary<string, AggregateFunction> functions) => _functions = functions;

            public AggregateFunction GetAggregateFunction(string fieldName) =>
                fieldName != null && _functions.TryGetValue(fieldName.Split('.').Last().Trim('[', ']'), out var function) ? function : AggregateFunction.None;
        }

        /// <summary>
        /// Maps the web designer's provider names to the server's (the reverse of ModelEx's).
        /// </summary>
        private static string JsProviderToCsProvider(string jsProvider)
        {
            return jsProvider switch
            {
                "Oracle" => "ORACLE",
                "SqlServer" => "SQLCLIENT",
                "MySql" => "MYSQL",
                "Postgres" => "POSTGRESQL",
                "SQLite" => "SQLITE",
                _ => jsProvider
            };
        }

        /// <summary>
        /// Stores the saved model as the attachment of a new semantic model document; the caller
        /// applies the changes.
        /// </summary>
        private static async Task<DocumentWrapper> CreateSemanticModelDocumentAsync(SemanticModelDefinition definition, MemoryStream content,
            string name, IStorageSession session)
        {
            content.Position = 0;
            var attachmentId = await session.UploadAttachmentAsync<Document>(content);
            var document = new Document
            {
                Title = name,
                DocumentType = DatasetPlugin.SEMANTIC_DATA_SOURCE_DOC_TYPE,
                FileExt = DatasetPlugin.SEMANTIC_DATA_SOURCE_DOC_EXT,
                IsResource = false
            };
            var envelope = await session.AddAsync(document, attachmentId);
            return new DocumentWrapper { DocumentId = envelope.Id, AttachmentId = attachmentId, Document = envelope.Value };
        }
    }
}
