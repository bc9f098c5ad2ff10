/*
 * Creates the database and its tables, can delete an existing database first, and takes a
 * post-process action.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IDatabaseBuilder
    {
        void BuildDatabaseAndTables(Action postProcess, bool deleteExistingDatabase = false);
    }
}
