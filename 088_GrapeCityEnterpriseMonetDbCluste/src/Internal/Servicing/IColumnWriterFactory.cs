/*
 * Returns a column writer for a logical data type, and a separate writer for row ids.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal interface IColumnWriterFactory
    {
        IColumnWriter Create(DbColumnLogicalDataType dataType);

        IColumnWriter CreateRowIdWriter();
    }
}
