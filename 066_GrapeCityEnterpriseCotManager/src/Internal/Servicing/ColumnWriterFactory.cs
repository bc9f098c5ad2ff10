/*
 * Builds the binary writer for each column: one fresh writer per logical data type, plus dedicated
 * writers for the row id and the sort column. Every typed writer gets the same flag set to false.
 * For TextWriter, this means a null is marked with 0x80 rather than its default marker.
 */
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal.Writers;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
	internal class ColumnWriterFactory : IColumnWriterFactory
	{
		public IColumnWriter Create(CotColumnLogicalDataType dataType)
		{
			bool zeroEndUseEmptyNull = false;
			switch (dataType)
			{
				case CotColumnLogicalDataType.Boolean:
					return new BooleanWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.Date:
					return new DateWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.DateTime:
					return new DateTimeWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.Guid:
					return new GuidWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.Number:
					return new NumberWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.Text:
					return new TextWriter(zeroEndUseEmptyNull);
				case CotColumnLogicalDataType.Base64:
					return new Base64Writer(zeroEndUseEmptyNull);
				default:
					// Any type outside the seven listed cases throws, and the offending type name
					// is attached to the exception.
					throw Exceptions.LogicalDataTypeNotSupported().AddInfo("LogicalDataType", dataType.ToString());
			}	
		}

		public IColumnWriter CreateRowIdWriter() => new RowIdWriter();
		
		public IColumnWriter CreateSortColumnWriter() => new SortColumnWriter();
	}
}
