/*
 * Internal exception that carries a GcErrorCode and passes it unchanged to the GcException base.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal class GcOdataJoinConversionException : GcException
    {
        public GcOdataJoinConversionException(GcErrorCode errorCode) : base(errorCode) { }
    }
}
