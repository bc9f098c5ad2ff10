using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    /// <summary>
    /// One writer per logical column type, plus the row id and sort column writers.
    /// </summary>
    public interface IColumnWriterFactory
    {
        IColumnWriter Create(CotColumnLogicalDataType dataType);

        IColumnWriter CreateRowIdWriter();

        IColumnWriter CreateSortColumnWriter();
    }
}
