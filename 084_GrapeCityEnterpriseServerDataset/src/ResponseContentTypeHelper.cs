/*
 * Picks the content type and encoding for a response. The action result's type comes first, then
 * the response's type, then the default. When the chosen type yields no encoding, the encoding of
 * the default type is used instead.
 */
using Microsoft.AspNetCore.Mvc.Formatters;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset
{
	public static class ResponseContentTypeHelper
	{
		public static void ResolveContentTypeAndEncoding(
			string actionResultContentType,
			string httpResponseContentType,
			string defaultContentType,
			out string resolvedContentType,
			out Encoding resolvedContentTypeEncoding)
		{
			Encoding encoding = MediaType.GetEncoding(defaultContentType);
			// A non-null action type wins even if it is empty; only the response type is checked
			// with IsNullOrEmpty.
			if (actionResultContentType != null)
			{
				resolvedContentType = actionResultContentType;
				Encoding obj = MediaType.GetEncoding(actionResultContentType);
				resolvedContentTypeEncoding = obj ?? encoding;
			}
			else if (!string.IsNullOrEmpty(httpResponseContentType))
			{
				Encoding encoding2 = MediaType.GetEncoding(httpResponseContentType);
				// Example: a response type of text/plain with no charset keeps that type but takes
				// the default type's encoding, which may itself be null.
				if (encoding2 != null)
				{
					resolvedContentType = httpResponseContentType;
					resolvedContentTypeEncoding = encoding2;
					return;
				}
				resolvedContentType = httpResponseContentType;
				resolvedContentTypeEncoding = encoding;
			}
			else
			{
				resolvedContentType = defaultContentType;
				resolvedContentTypeEncoding = encoding;
			}
		}
	}
}
