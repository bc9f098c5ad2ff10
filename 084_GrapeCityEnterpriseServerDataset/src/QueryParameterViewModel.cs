/*
 * Parameter shapes: a named list of values read and written through a custom JSON converter, and a
 * query parameter definition whose type, value, default and data type are all held as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.Dataset.Utils;

namespace Grapecity.Enterprise.Server.Dataset
{
	public class DatasetParameterValue
	{
		public string Name { get; set; }

		[JsonConverter(typeof(ObjectCollectionJsonConverter))]
		public List<object> Value { get; set; }
	}

	public class QueryParameterViewModel
	{
		public string Name { get; set; }

		public string ParameterType { get; set; }

		public string ParameterValue { get; set; }

		public string ParameterDefaultValue { get; set; }

		public string DataType { get; set; }

		public bool Multivalue { get; set; }
	}
}
