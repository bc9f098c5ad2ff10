using System;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;

/// <summary>
/// Builds the exceptions the pipeline stages throw; callers add details through AddInfo.
/// </summary>
internal static class Exceptions
{
    public static ClusterFunctionalitiesException CannotGetMonetDbNode(Exception? innerException = null)
        => new(ErrorCodes.CannotGetMonetDbNode, "Cannot get an available MonetDb node", innerException);

    public static ClusterFunctionalitiesException ModelDocumentIdIsEmpty()
        => new(ErrorCodes.ModelDocumentIdIsEmpty, "The model document id is empty", null);

    public static ClusterFunctionalitiesException CannotRebuild(string schemaName, MonetDbNode node)
        => new ClusterFunctionalitiesException(ErrorCodes.CannotRebuild, $"The schema {schemaName} already exists on a node and cannot be rebuilt", null)
            .AddInfo("SchemaName", schemaName)
            .AddInfo("NodeID", node?.NodeID);

    public static ClusterFunctionalitiesException InvalidMonetDbSqlSet()
        => new(ErrorCodes.InvalidMonetDbSql, "The MonetDb sql set is invalid", null);

    public static ClusterFunctionalitiesException InvalidMonetDbSqlInit()
        => new(ErrorCodes.InvalidMonetDbSql, "The MonetDb init sql is invalid", null);

    public static ClusterFunctionalitiesException InvalidMonetDbSqlGroup()
        => new(ErrorCodes.InvalidMonetDbSql, "The MonetDb sql group is invalid", null);

    public static ClusterFunctionalitiesException ExecuteInitMonetDbSqlFailed(Exception innerException)
        => new(ErrorCodes.ExecuteInitMonetDbSqlFailed, "Executing the MonetDb init sql failed", innerException);

    public static ClusterFunctionalitiesException FailedToCreateLocalFiles(Exception innerException)
        => new(ErrorCodes.FailedToCreateLocalFiles, "Creating the local data files failed", innerException);

    public static ClusterFunctionalitiesException FailedToTransportFiles(Exception innerException)
        => new(ErrorCodes.FailedToTransportFiles, "Transporting the data files failed", innerException);

    public static ClusterFunctionalitiesException InvalidRowBasedData()
        => new(ErrorCodes.InvalidRowBasedData, "The row based data is invalid", null);

    public static ClusterFunctionalitiesException MissClrTypeName()
        => new(ErrorCodes.InvalidClrTypeName, "The CLR type name of the column is missing", null);

    public static ClusterFunctionalitiesException UnsupportedClrTypeName()
        => new(ErrorCodes.InvalidClrTypeName, "The CLR type name of the column is not supported", null);

    public static ClusterFunctionalitiesException UnsupportedSqlDataType(Exception innerException)
        => new(ErrorCodes.InvalidClrTypeName, "The sql data type of the column is not supported", innerException);

    public static ClusterFunctionalitiesException LogicalDataTypeNotSupported()
        => new(ErrorCodes.InvalidClrTypeName, "The logical data type is not supported", null);

    public static ClusterFunctionalitiesException InvalidConversion(Exception innerException)
        => new(ErrorCodes.InvalidConversion, "Converting the value failed", innerException);

    public static ClusterFunctionalitiesException InvalidCast(Exception innerException)
        => new(ErrorCodes.InvalidConversion, "Casting the value failed", innerException);

    public static ClusterFunctionalitiesException EntityRecordNotFound(string entityName)
        => new ClusterFunctionalitiesException(ErrorCodes.EntityRecordFailed, $"The statistics record of entity {entityName} is not found", null)
            .AddInfo("Entity", entityName);

    public static ClusterFunctionalitiesException FailedDecodeEntityStatus(string entityName, string content, Exception innerException)
        => new ClusterFunctionalitiesException(ErrorCodes.EntityRecordFailed, $"Decoding the statistics record of entity {entityName} failed", innerException)
            .AddInfo("Entity", entityName)
            .AddInfo("Content", content);

    public static ClusterFunctionalitiesException FailedEncodeEntityStatus(string entityName, Exception innerException)
        => new ClusterFunctionalitiesException(ErrorCodes.EntityRecordFailed, $"Encoding the statistics record of entity {entityName} failed", innerException)
            .AddInfo("Entity", entityName);

    public static ClusterFunctionalitiesException UnknownRuntimeError(Exception innerException)
        => new(ErrorCodes.UnknownRuntimeError, "An unknown runtime error occurred", innerException);
}
