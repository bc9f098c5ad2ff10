/*
 * Two enums name what a request does with a data source or a semantic model: execute only, or also
 * create a dataset.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    internal enum DatasourceOperation
    {
        Execute = 0,

        ExecteAndCreateDataset = 1,
    }

    internal enum SemanticModelOperation
    {
        Execute = 0,

        CreateDataset = 1,
    }
}
