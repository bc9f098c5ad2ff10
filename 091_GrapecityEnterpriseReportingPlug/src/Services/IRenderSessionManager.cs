/*
 * Declares the render session lifecycle: a session is started for a report or for viewing a
 * document, then addressed by its string session id to look it up, record page counts, status or
 * errors, attach zip file entries and end it.
 */
using Grapecity.Enterprise.Reporting.Plugin.Controllers;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
	public interface IRenderSessionManager
	{
		RenderSession StartDocumentSession(string reportId, int? previewPages = null, bool isCached = false);

		RenderSession StartViewSession(string documentId, string reportId, int? previewPages = null, bool isCached = false);

		void EndDocumentSession(string sessionId);

		RenderSession GetSession(string sessionId);

		RenderSession UpdateSession(string sessionId, int pageCount, RenderSessionStatus status, bool isCached = false);

		RenderSession UpdateSession(string sessionId, int pageCount, string error, string stackTrace, RenderSessionStatus status);

		void AddFileInfo(string sessionId, ZipFileEntry fileInfo);
	}
}
