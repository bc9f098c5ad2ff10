/*
 * Logical column types; IColumnWriterFactory.Create takes one and returns the matching column
 * writer.
 */
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal enum DbColumnLogicalDataType
    {
        Number, // INT, DECIMAL 
        Text,
        DateTime,
        Date,
        Boolean,
        GUID, //BINARY(18)
        Binary
    }
}
