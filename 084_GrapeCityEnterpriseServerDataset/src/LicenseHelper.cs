/*
 * Reads the current user's licenseInfo claim as a JSON object of names to integers and turns the
 * product names present in it into a bit mask.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
	internal static class LicenseHelper
	{
		/// <summary>
		/// Each product has its own bit, so a license listing both products yields 3.
		/// </summary>
		private static readonly int Dashboard = 1;
		private static readonly int Report = 2;

		public static int GetLicensePlugins(HttpContext httpContext)
		{
			string licenseInfo = GetLicenseInfo(httpContext);
			Dictionary<string, int> dictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(licenseInfo);
			int num = 0;
			// Only the key's presence counts, matched case-insensitively; its integer value is
			// ignored, so {"report":0} still sets bit 2.
			if (dictionary.Any((KeyValuePair<string, int> s) => string.Equals(s.Key, "Dashboard", System.StringComparison.InvariantCultureIgnoreCase)))
			{
				num |= Dashboard;
			}
			if (dictionary.Any((KeyValuePair<string, int> s) => string.Equals(s.Key, "Report", System.StringComparison.InvariantCultureIgnoreCase)))
			{
				num |= Report;
			}
			return num;
		}

		public static string GetLicenseInfo(HttpContext httpContext)
		{
			var claim = httpContext.User.Claims.FirstOrDefault((s) => s.Type == "licenseInfo");
			return claim?.Value;
		}
	}
}
