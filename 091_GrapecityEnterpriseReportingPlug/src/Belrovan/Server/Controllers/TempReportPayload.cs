/*
 * Carries two nullable strings, Report and Meta, each readable and settable.
 */
namespace Belrovan.Server.Controllers;

public class TempReportPayload
{
    public string? Report { get; set; }
    public string? Meta { get; set; }
}
