/*
 * A relational connection that exposes the database name, the server version and the wrapped
 * System.Data.Common connection.
 */
using GrapeCity.DataModel.SemanticModeling.Data;
using System.Data.Common;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel;

public interface IRelationalDbConnection : IDbConnection
{
	string Database { get; }

	string ServerVersion { get; }

	System.Data.Common.DbConnection UnderlayingConnection { get; }
}
