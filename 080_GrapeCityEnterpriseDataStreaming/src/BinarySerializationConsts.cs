/*
 * Holds the byte constants used in binary serialization: array type codes, a code and CLR type for
 * each data type, and control bytes. The enum ties each kind to a number and a CLR type through
 * its attributes.
 */
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.Streaming
{
	/// <summary>
	/// VARIANT is also the code given to Object below, so the array code and the element-type code
	/// share the value 0.
	/// </summary>
	internal static class ArrayTypeCode
	{
		public const byte VARIANT = 0;
		public const byte OBJECT = 1;
	}
	/// <summary>
	/// Members have no explicit values, so each ordinal runs 0 to 20 in step with its attribute
	/// number; for example, Int32 is 9 in both.
	/// </summary>
	internal enum BinaryDataType
	{
		[MapToClrType(ArrayTypeCode.VARIANT, typeof(object))]
		Object, 
		[MapToClrType(1, typeof(bool))]
		Boolean,
		[MapToClrType(2, typeof(byte))]
		Byte,
		[MapToClrType(3, typeof(byte[]))]
		Bytes,
		[MapToClrType(4, typeof(char))]
		Char,
		[MapToClrType(5, typeof(char[]))]
		Chars,
		[MapToClrType(6, typeof(decimal))]
		Decimal,
		[MapToClrType(7, typeof(double))]
		Double,
		[MapToClrType(8, typeof(short))]
		Int16,
		[MapToClrType(9, typeof(int))]
		Int32,
		[MapToClrType(10, typeof(long))]
		Int64,
		[MapToClrType(11, typeof(sbyte))]
		SByte,
		[MapToClrType(12, typeof(float))]
		Single,
		[MapToClrType(13, typeof(string))]
		String,
		[MapToClrType(14, typeof(ushort))]
		UInt16,
		[MapToClrType(15, typeof(uint))]
		UInt32,
		[MapToClrType(16, typeof(ulong))]
		UInt64,
		[MapToClrType(17, typeof(DateTime))]
		DateTime,
		[MapToClrType(18, typeof(Guid))]
		Guid,
		[MapToClrType(19, typeof(GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate))]
		Aggregate,
		[MapToClrType(20, typeof(System.Collections.BitArray))]
		BitArray,
	}
	/// <summary>
	/// These are the ASCII control character values: NUL 0, LF 10, and the group, record and unit
	/// separators 29, 30 and 31.
	/// </summary>
	internal static class ControlSet
	{
		public const byte NUL = 0;
		public const byte GS = 29;
		public const byte RS = 30;
		public const byte US = 31;
		public const byte LF = 10;
	}
}
