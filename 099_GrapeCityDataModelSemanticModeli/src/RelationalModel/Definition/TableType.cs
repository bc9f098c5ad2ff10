/*
 * Kinds of relational objects; Table is zero, so it is the default.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
public enum TableType
{
	Table,
	View,
	Query,
	SystemTable,
	SystemView,
	Function,
	StoredProcedure,
	Scalar
}
