/*
 * Declares an internal four-value enumeration, numbered zero to three.
 */
using System;

#nullable enable

namespace GrapeCity.Enterprise.Data.DataSource.Postgres.Internal
{
    internal enum UDTCategory
    {
        /// <summary>
        /// Enum is the first member, so default(UDTCategory) is Enum.
        /// </summary>
        Enum,
        Composite,
        Range,
        Other
    }
}
