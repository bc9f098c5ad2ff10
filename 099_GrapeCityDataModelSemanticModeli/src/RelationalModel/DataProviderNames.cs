/*
 * String constants naming data providers. Four are OLE DB provider identifiers with version
 * suffixes such as .1 or 4.0, and six are short upper-case names for other clients.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel;
public static class DataProviderNames
{
	public const string OleDbSqlProvider = "SQLOLEDB.1";
	public const string OleDbJetProvider = "MICROSOFT.JET.OLEDB.4.0";
	public const string OleDbAccess12Provider = "MICROSOFT.ACE.OLEDB.12.0";
	public const string OleDbOracleProvider = "MSDAORA.1";
	public const string MySqlProvider = "MYSQL";
	public const string OracleProvider = "ORACLE";
	public const string SQLiteProvider = "SQLITE";
	public const string SqlClientProvider = "SQLCLIENT";
	public const string PostgreSqlProvider = "POSTGRESQL";
	public const string CtreeAceProvider = "CTREE";
}
