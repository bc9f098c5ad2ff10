/*
 * Exports a dashboard as a PDF by loading its viewer page in headless Chrome, stepping through its
 * pages with an injected script, screenshotting each page and stitching the screenshots into a
 * PDF. The POST action hands the render to a long-running job store, which answers directly or
 * queues the work. The render is wrapped in SequentialExec, so only one export runs at a time per
 * process, coordinated through a static set of pending tasks. RenderAsPdfAsync builds the viewer
 * URL, Dashboard2Pdf drives the browser and writes temporary PNG files, and Images2Pdf turns each
 * file into one PDF page, applying optional encryption from the request settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf;
using Grapecity.Enterprise.LongRunningTask;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using PuppeteerSharp;

namespace Belrovan.Enterprise.DashboardWorker.Controllers
{
    /// <summary>
    /// Request body for one export: the portal URL, token and optional parameters build the viewer
    /// URL, Settings is read by HandlePdfSettings, and DocumentName becomes the download file name.
    /// </summary>
    public class RenderPayload
    {
        public string DocumentName;
        public string DocumentPara;
        public string Token;
        public string PortalUrl;
        public string WorkerTK;
        /// <summary>
        /// Starts empty so a body without Settings still yields a dictionary; an explicit JSON null
        /// is handled by the null check in HandlePdfSettings.
        /// </summary>
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
    }


    public static class SharedData
    {
        /// <summary>
        /// Static, so every request in the process shares it; it holds one uncompleted task per
        /// export that is waiting or running, and every access locks the set itself.
        /// </summary>
        public static HashSet<Task> taskSet = new HashSet<Task>();
    }

    [Route("api/[controller]")]
    public class ExportController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<ExportController> _logger;
        private const string GC_PDF_LICENSE_KEY = "YOUR_GCPDF_LICENSE_KEY";
        const string DBD_PARAMETER = "lite=true&static=true";
        /// <summary>
        /// Called with one flag. With true it waits for the viewer and its dashboard, refreshes the
        /// current page and resolves 5 seconds after that page raises 'rendered'. With false, on
        /// the last page it resolves with 'Done'; otherwise it shows the next page and resolves the
        /// same way with no value. Each call races a 60-second rejection, so a page that never
        /// renders fails the export instead of hanging.
        /// </summary>
        const string EXPORT_SCRIPT = @"(async (init = false) => Promise.race([
			(async () => {
				let resolve;
				const defer = new Promise(res => resolve = res);
				const wrap = await new Promise((res) => {
					if (window._viewerLiteAppInstance) {
						res(window._viewerLiteAppInstance);
					} else {
						window.addEventListener('DOMContentLoaded', () => {
						setTimeout(() => res(window._viewerLiteAppInstance), 0);
						});
					}
				});
				const dashboard = await new Promise((res) => {
					if (wrap.dashboard && wrap.dashboard.dashboard) res(wrap.dashboard.dashboard);
					else wrap._registerOnDashboardReady(res);
				});

				dashboard.suspend();
				if (!init) {
					const isLastPage = dashboard.getCurrentPage() === dashboard.pages[dashboard.pages.length - 1];
					if (isLastPage) resolve('Done');
					else dashboard.showNextPage();
				}
				setTimeout(() => {
					const page = dashboard.getCurrentPage();
					page.once('rendered', () => setTimeout(() => resolve(), 5000));
					page.refresh();
					dashboard.resume();
				}, 0)
				return defer;
			})(),
			new Promise((_, reject) => setTimeout(() => reject(`
				Timeout, Possible Reason: 1. ViewerLite fail to render this dashboard 2. One page doesn't get rendered in 60 seconds
			`), 60000))]
			))";
        public ExportController(IConfiguration configuration, ILogger<ExportController> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }
        /// <summary>
        /// Runs exports one at a time: each call snapshots the registered tasks, adds its own
        /// placeholder, waits for the snapshot, then runs. For example, with A running and B
        /// waiting on A, a new call C waits on both A and B.
        /// </summary>
        async Task<T> SequentialExec<T>(Func<Task<T>> action)
        {
            var taskSet = SharedData.taskSet;
            var tcs = new TaskCompletionSource<int>();
            try
            {
                var before = new List<Task>();
                lock (taskSet)
                {
                    //use enumerator instead to get a copy
                    var itr = taskSet.GetEnumerator();
                    while (itr.MoveNext())
                    {
                        before.Add(itr.Current);
                    }
                    // Adding the placeholder in the same lock as the snapshot guarantees that the
                    // next caller sees and waits for this one.
                    taskSet.Add(tcs.Task);
                }
                _logger.LogDebug($"------- Waiting until {before.Count} tasks complete");
                // An empty list completes at once; placeholders are only ever completed with
                // SetResult, so earlier failed exports never make this wait throw.
                await Task.WhenAll(before);

                _logger.LogDebug("------- Execution Starting");
                return await action();
            }
            finally
            {
                // Runs even when the action or the wait throws, so later callers are never blocked
                // forever by a failed export.
                tcs.SetResult(0);
                lock (taskSet)
                {
                    taskSet.Remove(tcs.Task);
                }
                _logger.LogDebug($"------- Execution Finished, Waiting tasks: {taskSet.Count}");
            }
        }
        /// <summary>
        /// The response is written by the job store's callbacks, and EmptyResult stops MVC from
        /// adding a body of its own. On failure the client gets 400 with the exception message,
        /// which for browser errors is the serialized error model from Dashboard2Pdf.
        /// </summary>
        [HttpPost("{dashboardId}")]
        public async Task<IActionResult> ExportPdf(string dashboardId, [FromBody] RenderPayload payload, [FromServices] IJobStore queue)
        {
            var options = new LRTSettings
            {
                MaxExecutionTime = TimeSpan.FromSeconds(600),
            };
            await queue.RespondOrQueue(options, async (string jobId, CancellationToken cancellationToken, Action<string, bool> progress) =>
            {
                return await SequentialExec(() => RenderAsPdfAsync(dashboardId, payload));

            }, async (Stream stream, HttpResponse res) =>
            {
                res.RegisterForDispose(stream);
                res.StatusCode = 200;
                res.ContentType = "application/pdf";
                res.Headers["Content-Disposition"] = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = payload.DocumentName + ".pdf"
                }.ToString();

                // Saving the PDF leaves the memory stream positioned at its end, so it is rewound
                // before copying or the body would be empty.
                stream.Position = 0;
                await stream.CopyToAsync(res.Body);

            }, async (Exception ex, HttpResponse res) =>
            {
                res.StatusCode = 400;
                res.ContentType = "application/json";
                _logger.LogError("Failed to export dashboard. Reason: {0}", ex.Message);
                _logger.LogDebug("Reason (extended): {0}", ex);
                await res.WriteAsync(ex.Message);
            }, Response);
            return new EmptyResult();
        }
        private async Task<Stream> RenderAsPdfAsync(string dashboardId, RenderPayload payload)
        {
            // A trailing slash on PortalUrl is dropped, so base P and id d1 give
            // P/dashboards/view/d1?token=...&lite=true&static=true.
            var dbdUrl = new Uri(payload.PortalUrl.TrimEnd('/') + "/dashboards/view/" + dashboardId + "?token=" + payload.Token + "&" + DBD_PARAMETER).ToString();
            if (payload?.DocumentPara != null)
            {
                // Appended verbatim, so DocumentPara must already be in query-string form;
                // WorkerTK below is escaped by QueryHelpers instead.
                dbdUrl = dbdUrl + "&dp=" + payload.DocumentPara;
            }

            if (!string.IsNullOrEmpty(payload.WorkerTK))
            {
                dbdUrl = QueryHelpers.AddQueryString(dbdUrl, "workerTK", payload.WorkerTK);
            }

            _logger.LogInformation("Rendering dashboard {0}", dashboardId);
            // Returned unclosed; the success callback registers it for disposal with the response.
            var stream = new MemoryStream();
            await Dashboard2Pdf(dbdUrl, stream, payload.Settings);
            return stream;
        }
        async Task Dashboard2Pdf(string dbdUrl, Stream stream, Dictionary<string, string> settings)
        {
            var tempDir = "screenshots";
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(Path.Combine(".", tempDir));
            }
            var imgPaths = new List<string>();
            // Names each PNG after the current file time and records its path, so imgPaths holds
            // pages in display order for both the PDF and the later cleanup.
            Func<PuppeteerSharp.IPage, Task> TakeScreenAsync = async (page) =>
            {
                _logger.LogInformation("Taking Screenshot");
                var imgPath = Path.Combine(".", tempDir, DateTime.Now.ToFileTime().ToString() + ".png");
                _logger.LogInformation(JsonConvert.SerializeObject(imgPath));
                await page.ScreenshotAsync(imgPath);
                imgPaths.Add(imgPath);
            };

            // ExecutablePath comes from the ChromeExecutablePath setting and is empty when that
            // setting is missing.
            LaunchOptions launchOptions = new LaunchOptions
            {
                Headless = true,
                Args = new[] { "--no-zygote", "--no-sandbox" },
                ExecutablePath = _configuration["ChromeExecutablePath"] ?? "",
            };
            _logger.LogInformation("Launching browser");
            try
            {
                using (var browser = await Puppeteer.LaunchAsync(launchOptions))
                using (var page = await browser.NewPageAsync())
                {
                    _logger.LogInformation("Launched browser");
                    // The viewport fixes the screenshot size in pixels, which in turn sets each
                    // PDF page size.
                    await page.SetViewportAsync(new ViewPortOptions
                    {
                        Width = 1920,
                        Height = 1080,
                    });
                    _logger.LogInformation("Navigate to dashboard");
                    // Waits for the load event and for the network to go quiet before the script
                    // starts looking for the viewer.
                    await page.GoToAsync(dbdUrl, new NavigationOptions
                    {
                        WaitUntil = new[] { WaitUntilNavigation.Load, WaitUntilNavigation.Networkidle2 }
                    });
                    _logger.LogInformation("Exporting dashboard");
                    // The initial call renders the first page without advancing, so the first
                    // screenshot is page one.
                    await page.EvaluateFunctionAsync(EXPORT_SCRIPT, true);

                    await TakeScreenAsync(page);
                    _logger.LogInformation("First page finished");
                    // Each pass advances one page and screenshots it; 'Done' only comes back on
                    // the last page, after which no screenshot is taken. A rejected script
                    // surfaces as an exception from EvaluateFunctionAsync and propagates unless it
                    // matches a catch below.
                    while (true)
                    {
                        var retVal = await page.EvaluateFunctionAsync<string>(EXPORT_SCRIPT, false);
                        if (retVal == "Done") break;

                        await TakeScreenAsync(page);
                    }
                    _logger.LogInformation("All pages finished");

                    _logger.LogInformation("Assembling PDF");
                    Images2Pdf(imgPaths, stream, settings);
                }

            }
            catch (FileNotFoundException ex)
            {
                _logger.LogError(ex, "File Not Found");
                // Launch, process and navigation failures are logged and replaced by an exception
                // whose message is a serialized error model carrying a code, which ExportPdf sends
                // to the client.
                throw new Exception(JsonConvert.SerializeObject(new ErrReturnModel<string>("executionErr_13006")));
            }
            catch (ProcessException ex)
            {
                _logger.LogError(ex, "Process Error");
                throw new Exception(JsonConvert.SerializeObject(new ErrReturnModel<string>("executionErr_13007")));
            }
            catch (NavigationException ex)
            {
                _logger.LogError(ex, "Navigate Error");
                throw new Exception(JsonConvert.SerializeObject(new ErrReturnModel<string>("executionErr_13004")));
            }

            finally
            {
                _logger.LogInformation("Delete temp images");
                // Deletes only the files that were recorded, after the browser is disposed, on
                // success and failure alike.
                imgPaths.ForEach(path => System.IO.File.Delete(path));
            }
        }
        /// <summary>
        /// Loads every image before drawing, so each screenshot becomes one page of matching
        /// proportions; images are disposed even if loading or saving throws.
        /// </summary>
        static void Images2Pdf(List<string> imagePaths, Stream stream, Dictionary<string, string> settings)
        {
            var imgs = new List<Image>();
            try
            {
                GcPdfDocument pdf = new GcPdfDocument(GC_PDF_LICENSE_KEY);
                // Images are embedded as JPEG with optimal compression to keep the output smaller
                // than raw PNG pages.
                pdf.ImageOptions.Format = GrapeCity.Documents.Pdf.ImageOptions.ImageFormat.Jpeg;
                pdf.CompressionLevel = System.IO.Compression.CompressionLevel.Optimal;

                imgs = imagePaths.Select(path => Image.FromFile(path)).ToList();
                // 0.75 points per pixel converts 96-dpi pixels to 72-dpi points, so a 1920×1080
                // screenshot becomes a 1440×810 pt page.
                float px2pt = 0.75f;
                imgs.ForEach(img =>
                {
                    var p = pdf.NewPage();
                    p.Size = new System.Drawing.SizeF(img.Width * px2pt, img.Height * px2pt);
                    p.Graphics.DrawImage(img, new System.Drawing.RectangleF(0, 0, p.Size.Width, p.Size.Height));
                });
                HandlePdfSettings(pdf, settings);
                pdf.Save(stream, false);

            }
            finally
            {
                imgs.ForEach(img => img.Dispose());
            }
        }

        /// <summary>
        /// Acts only when Encrypt is exactly "true" (case-sensitive); it then installs a revision-4
        /// standard security handler that forbids editing, and sets each password only if its key
        /// is present. It runs before Save so the encryption applies to the written file.
        /// </summary>
        private static void HandlePdfSettings(GcPdfDocument pdf, Dictionary<string, string> settings)
        {
            if (settings == null) return;
            if (settings.ContainsKey("Encrypt") && settings["Encrypt"] == "true")
            {
                var handle = new GrapeCity.Documents.Pdf.Security.StandardSecurityHandlerRev4() { EditingPermissions = GrapeCity.Documents.Pdf.Security.EditingPermissions.NotEditable };
                if (settings.ContainsKey("OwnerPassword")) handle.OwnerPassword = settings["OwnerPassword"];
                if (settings.ContainsKey("UserPassword")) handle.UserPassword = settings["UserPassword"];
                pdf.Security.EncryptHandler = handle;
            }
        }
    }
}
