using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Builder
{
	/// <summary>
	/// A field and a data expression.
	/// </summary>
	public class SimpleField : Field
	{
		/// <summary>
		/// Both fields are readonly and assigned once in the constructor, so type and source are
		/// fixed for the field's lifetime.
		/// </summary>
		private readonly DataType _type;
		private readonly string _source;

		/// <summary>
		/// Gets the field's data type.
		/// </summary>
		public DataType Type => _type;
		/// <summary>
		/// Gets a data expression for this field.
		/// </summary>
		public string Source => _source;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleField"/> class.
		/// </summary>
		/// <param name="name">An context unique name.</param>
		/// <param name="type">The field's data type.</param>
		/// <param name="source">A data expression.</param>
		public SimpleField(string name, DataType type, string source) : base(name)
		{
			// Neither value is checked here; the name is handled by the base constructor.
			_type = type;
			_source = source;
		}
	}
}
