using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common
{
	/// <summary>
	/// The data type will also including argument transform handle ,parsering function ,handle default value.
	/// </summary>
	public interface IGCDataType
	{
        /// <summary>
        /// DataType is the CLR type the values hold. EnsureChangeType converts an incoming object
        /// into that type, and ComparerWrapper orders values of it.
        /// </summary>
        Type DataType { get; }     //value's type

        int TypeCode { get; }

        IComparer<object> ComparerWrapper { get; }

        Func<object, object> EnsureChangeType { get; }

	}
}
