/*
 * Exports a dashboard as a PDF. RunAsync builds the viewer URL from the bound payload and opens it
 * in a headless browser. An injected script then steps through the pages one at a time, and a
 * screenshot is taken of each. The screenshots are put together into a PDF in a memory stream,
 * which is encrypted if the settings ask for it. ResponseTo later copies that buffered stream out,
 * so it has to run after a successful RunAsync. Any failure becomes a fail response whose error
 * key is the exception message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Security;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using PuppeteerSharp;

namespace Grapecity.Enterprise.DashboardWorker.Services;
/// <summary>
/// The task payload is bound into this type. Settings starts out empty, and HandlePdfSettings still
/// allows for it being null.
/// </summary>
public class DashboardWorkerPayload
{
    public string DocumentName;
    public string DocumentPara;
    public string Token;
    public string PortalUrl;
    /// <summary>
    /// WorkerTK is sent as the workerTK query parameter but is left out of the logged URL.
    /// </summary>
    public string WorkerTK;
    public Dictionary<string, string> Settings = new Dictionary<string, string>();
}
public class DashboardWorkerTaskRunner : IWorkerTaskRunner, IDisposable, ISupportStreams, IPayloadBinding<DashboardWorkerPayload>
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<DashboardWorkerTaskRunner> _logger;

    private const string GC_PDF_LICENSE_KEY = "YOUR_GCPDF_LICENSE_KEY";
    private const string DBD_PARAMETER = "lite=true&static=true";
    /// <summary>
    /// Races the page work against a 60-second timeout. It waits for the viewer instance, either at
    /// once or after DOMContentLoaded, and then for the dashboard to be ready. With init true it
    /// re-renders the current page. With init false it resolves 'Done' if the last page is already
    /// showing, and otherwise moves to the next page. After a refresh it resolves with no value
    /// 5000 ms after the page's 'rendered' event. A timeout rejects, and that rejection is thrown
    /// in C#.
    /// </summary>
    private const string EXPORT_SCRIPT = @"(async (init = false) => Promise.race([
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
    public DashboardWorkerTaskRunner(IConfiguration configuration, ILogger<DashboardWorkerTaskRunner> logger)
    {
        _configuration = configuration;
        _logger = logger;
    }
    /// <summary>
    /// Each RunAsync creates this buffer, and it holds the PDF until ResponseTo copies it out. It
    /// is null before the first run.
    /// </summary>
    private Stream _stream;

    public DashboardWorkerPayload Payload { get; set; }


    public async Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token)
    {
        _stream = new MemoryStream();
        try
        {
            await RenderAsPdfAsync(task.DocumentId, _stream, this.Payload);
            TaskResponseMessage result = task.CreateSuccessResponse();
            // The file name is the document name with ".pdf" added, so "Sales" becomes
            // "Sales.pdf".
            result.Result.Add("FileName", Payload.DocumentName + ".pdf");
            return await Task.FromResult<TaskResponseMessage>(result);
        }
        catch (Exception err)
        {
            // For the browser failures that Dashboard2Pdf maps, this message is the executionErr_
            // key, which is then returned as ErrorKey.
            _logger.LogError("Failed to export dashboard. Reason: {0}", err.Message);
            _logger.LogDebug("Reason (extended): {0}", err);
            return task.CreateFailResponse(new TaskError
            {
                ErrorKey = err.Message
            });
        }
    }

    public async Task ResponseTo(Stream stream, CancellationToken token)
    {
        // Saving the PDF leaves the position at the end. Without rewinding, CopyToAsync would copy
        // nothing.
        _stream.Position = 0;
        await _stream.CopyToAsync(stream);
    }

    public void Dispose()
    {
        _stream?.Close();
    }

    private async Task RenderAsPdfAsync(string dashboardId, Stream stream, DashboardWorkerPayload payload)
    {
        // TrimEnd stops a trailing slash from doubling. For id 42 the path ends
        // "/dashboards/view/42?lite=true&static=true", and DocumentPara is then added as dp
        // without being encoded.
        var location = new Uri($"{payload.PortalUrl.TrimEnd('/')}/dashboards/view/{dashboardId}?{DBD_PARAMETER}").ToString();
        if (payload?.DocumentPara != null)
        {
            location += "&dp=" + payload.DocumentPara;
        }
        // The URL is captured before workerTK is added, so the worker token never reaches the log.
        var logLocation = location;
        if (!string.IsNullOrEmpty(payload.WorkerTK))
        {
            // AddQueryString URL-encodes the value and joins it with '&' because a query is
            // already present.
            location = QueryHelpers.AddQueryString(location, "workerTK", payload.WorkerTK);
        }
        _logger.LogInformation("{Location}", logLocation);
        await Dashboard2Pdf(location, stream, payload.Settings, payload.Token);
    }

    private async Task Dashboard2Pdf(string dbdUrl, Stream stream, Dictionary<string, string> settings, string token)
    {
        var tempDir = "screenshots";
        if (!Directory.Exists(tempDir))
        {
            Directory.CreateDirectory(Path.Combine(".", tempDir));
        }
        var imgPaths = new List<string>();
        // Files are named from DateTime.Now.ToFileTime() in the working directory's screenshots
        // folder. Paths are added in capture order, and that order becomes the page order of the
        // PDF.
        var TakeScreenAsync = async (PuppeteerSharp.IPage page) =>
        {
            _logger.LogInformation("Taking Screenshot");
            // file name need to be unique to prevent conflict (especially when two tasks are running simultaneously)
            var imgPath = Path.Combine(".", tempDir, DateTime.Now.ToFileTime() + ".png");
            _logger.LogInformation(JsonConvert.SerializeObject(imgPath));
            await page.ScreenshotAsync(imgPath);
            imgPaths.Add(imgPath);
        };
        var launchOptions = new LaunchOptions
        {
            Headless = true,
            Args = new[] { "--no-zygote", "--no-sandbox" },
            ExecutablePath = _configuration["ChromeExecutablePath"] ?? ""
        };
        _logger.LogInformation("Launching browser");
        try
        {
            using var browser = await Puppeteer.LaunchAsync(launchOptions);
            using var page = await browser.NewPageAsync();
            _logger.LogInformation("Launched browser");
            // Screenshots capture this viewport, so each PDF page comes out 1920x1080 px, which is
            // 1440x810 pt.
            await page.SetViewportAsync(new ViewPortOptions
            {
                Width = 1920,
                Height = 1080
            });

            _logger.LogInformation("Navigate to dashboard");
            // The page sends the Reference-Token header with every request it makes.
            await page.SetExtraHttpHeadersAsync(new Dictionary<string, string> {
                {"Reference-Token", token}
            });
            await page.GoToAsync(dbdUrl, new NavigationOptions
            {
                WaitUntil = new[] { WaitUntilNavigation.Load, WaitUntilNavigation.Networkidle2 }
            });

            _logger.LogInformation("Exporting dashboard");
            // The init pass renders the first page without moving on, and its return value is
            // ignored.
            await page.EvaluateFunctionAsync(EXPORT_SCRIPT, true);
            await TakeScreenAsync(page);

            _logger.LogInformation("First page finished");
            // Each call moves forward and renders one page, and 'Done' comes once the last page is
            // reached. A dashboard of n pages therefore yields n screenshots. A script timeout
            // ends the loop by throwing.
            while (true)
            {
                var result = await page.EvaluateFunctionAsync<string>(EXPORT_SCRIPT, false);
                if (result == "Done") break;
                await TakeScreenAsync(page);
            }
            _logger.LogInformation("All pages finished");

            _logger.LogInformation("Assembling PDF");
            // The PDF is written inside the try, so the images are still on disk while it is
            // assembled and are deleted only afterwards.
            Images2Pdf(imgPaths, stream, settings);
        }
        catch (FileNotFoundException err)
        {
            // These browser failures are turned into fixed error keys. Any other exception
            // propagates with its own message.
            _logger.LogError(err, "File Not Found");
            throw new Exception("executionErr_13006");
        }
        catch (ProcessException err)
        {
            _logger.LogError(err, "Process Error");
            throw new Exception("executionErr_13007");
        }
        catch (NavigationException err)
        {
            _logger.LogError(err, "Navigate Error");
            throw new Exception("executionErr_13004");
        }
        finally
        {
            _logger.LogInformation("Delete temp images");
            // The finally block deletes every screenshot taken, whether the export succeeded or
            // failed.
            imgPaths.ForEach(path => File.Delete(path));
        }
    }

    /// <summary>
    /// Each image gets its own page, sized at 0.75 pt per pixel and filled edge to edge by the
    /// image.
    /// </summary>
    private static void Images2Pdf(List<string> imagePaths, Stream stream, Dictionary<string, string> settings)
    {
        var imgs = new List<GrapeCity.Documents.Drawing.Image>();
        try
        {
            var pdf = new GcPdfDocument(GC_PDF_LICENSE_KEY);
            // Page images are stored as JPEG, and the whole document uses optimal compression.
            pdf.ImageOptions.Format = GrapeCity.Documents.Pdf.ImageOptions.ImageFormat.Jpeg;
            pdf.CompressionLevel = CompressionLevel.Optimal;
            imgs = imagePaths.Select(path => GrapeCity.Documents.Drawing.Image.FromFile(path)).ToList();

            var px2pt = 0.75f;
            imgs.ForEach((img) =>
            {
                var page = pdf.NewPage();
                page.Size = new System.Drawing.SizeF(img.Width * px2pt, img.Height * px2pt);
                page.Graphics.DrawImage(img, new System.Drawing.RectangleF(0, 0, page.Size.Width, page.Size.Height));

            });

            HandlePdfSettings(pdf, settings);
            pdf.Save(stream);
        }
        finally
        {
            // Loaded images are disposed after saving, and also when saving throws.
            imgs.ForEach(img => img.Dispose());
        }

    }
    /// <summary>
    /// This must run before Save. Null settings change nothing. Encryption happens only when
    /// "Encrypt" is exactly "true", which is case-sensitive, and each password is set only if its
    /// key is present.
    /// </summary>
    private static void HandlePdfSettings(GcPdfDocument pdf, Dictionary<string, string> settings)
    {
        if (settings == null) return;
        if (settings.ContainsKey("Encrypt") && settings["Encrypt"] == "true")
        {
            var encryptHandler = new StandardSecurityHandlerRev4()
            {
                EditingPermissions = EditingPermissions.None | EditingPermissions.FillIn | EditingPermissions.ModifyOther | EditingPermissions.ExtractForAccessibility
            };
            if (settings.ContainsKey("OwnerPassword")) encryptHandler.OwnerPassword = settings["OwnerPassword"];
            if (settings.ContainsKey("UserPassword")) encryptHandler.UserPassword = settings["UserPassword"];
            pdf.Security.EncryptHandler = encryptHandler;
        }
    }
}
