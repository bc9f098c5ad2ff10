/*
 * Pairs a CLR type with the DbType values mapped to it and converts incoming values to that CLR
 * type, returning values that already have exactly that type unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.MySql.Internal
{
    internal class DbTypeMapping
    {
        internal readonly Type ClrType;
        internal readonly IEnumerable<DbType> DbTypes;

        private readonly Func<object, object> m_convert;

        public DbTypeMapping(Type clrType, IEnumerable<DbType> dbTypes, Func<object, object> convert = null)
        {
            this.ClrType = clrType;
            this.DbTypes = dbTypes;
            this.m_convert = convert;
        }

        internal object DoConversion(object obj)
        {
            // The match is exact, so a subtype of ClrType still goes through conversion, and a
            // null obj throws here.
            if (obj.GetType() == this.ClrType)
                return obj;
            // if m_convert is null, just use the typing conversion of Convert.ChangeType to convert from primitive to primitive.
            return this.m_convert != null ? this.m_convert(obj) : Convert.ChangeType(obj, this.ClrType);
        }
    }
}
