/*
 * Holds the keyword that DeclareStatement prints first.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	internal class DeclareSyntax
	{
		private readonly string _declare;

		public DeclareSyntax(string declare)
		{
			// A null keyword and an empty keyword are both rejected with ArgumentNullException.
			if (string.IsNullOrEmpty(declare))
				throw new ArgumentNullException("declare");

			_declare = declare;
		}

		#region Properties

		public string Declare
		{
			get { return _declare; }
		}

		#endregion
	}
}
