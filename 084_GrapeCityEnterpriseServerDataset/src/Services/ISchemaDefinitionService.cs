/*
 * Returns a schema definition for a request and hands back a possible error through an out
 * ErrorResult. Check that error along with the return value.
 */
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Utils;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public interface ISchemaDefinitionService
    {
        public GetSchemaDefinitionReturnModel GetSchemaDefinition(GetSchemaDefinitionViewModel model, out ErrorResult possibleError);
    }
}
