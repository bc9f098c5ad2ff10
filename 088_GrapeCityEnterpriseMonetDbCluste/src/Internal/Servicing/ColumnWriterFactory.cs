/*
 * Maps a column's logical data type to the writer that encodes its values into a binary column
 * file, and also supplies the separate writer for row ids. Every writer it builds gets the same
 * _useDefaultValue flag, which chooses between the two null encodings each writer has.
 */
using System;
using System.IO;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GCE = GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers.Exceptions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal class ColumnWriterFactory : IColumnWriterFactory
    {
        private readonly bool _useDefaultValue;
        public IColumnWriter Create(DbColumnLogicalDataType dataType)
        {
            switch(dataType)
            {
                case DbColumnLogicalDataType.Boolean:
                    return new BooleanWriter(_useDefaultValue);
                case DbColumnLogicalDataType.Date:
                    return new DateWriter(_useDefaultValue);
                case DbColumnLogicalDataType.DateTime:
                    return new DateTimeWriter(_useDefaultValue);
                case DbColumnLogicalDataType.GUID:
                    return new GuidWriter(_useDefaultValue);
                case DbColumnLogicalDataType.Number:
                    return new NumberWriter(_useDefaultValue);
                case DbColumnLogicalDataType.Text:
                    return new Writers.TextWriter(_useDefaultValue);
                case DbColumnLogicalDataType.Binary:
                    return new Base64Writer(_useDefaultValue);
                default:
                    // Any type outside the seven handled cases fails here, and the unmatched type
                    // name is attached to the exception.
                    throw GCE.LogicalDataTypeNotSupported()
                        .AddInfo("LogicalDataType", dataType.ToString());
            }

        }

        /// <summary>
        /// Row ids get their own writer with no null flag, because they are not a column of the
        /// source data.
        /// </summary>
        public IColumnWriter CreateRowIdWriter()
        {
            return new RowIdWriter();
        }
    }
}
