using System;
using System.Text.Json;
using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions;
using Xunit;

public class ReportingPayloadsTests
{
    [Fact]
    public void ParametersKeepDateClockTimeAndValueKinds()
    {
        var json = "{\"Parameters\":{\"from\":[\"2024-03-01T10:30:00+05:00\"],\"n\":[1,2.5,true,null,\"text\"],\"bad\":7},\"CacheRefreshIsRequired\":true}";

        var payload = JsonSerializer.Deserialize<RenderPayload>(json);

        Assert.Equal(new DateTime(2024, 3, 1, 10, 30, 0), payload.Parameters["from"][0]);
        Assert.Equal(new object[] { 1L, 2.5, true, null, "text" }, payload.Parameters["n"]);
        Assert.Empty(payload.Parameters["bad"]);
        var back = JsonSerializer.Deserialize<RenderPayload>(JsonSerializer.Serialize(payload));
        Assert.Equal(payload.Parameters["n"], back.Parameters["n"]);
    }

    [Fact]
    public void NotFoundErrorCarriesItsOwnCodeNotUnknown()
    {
        var inner = new Exception("Report 'r1' not found");

        var notFound = new ReportingPluginExceptionDTO(new DataNotFoundException(inner.Message, inner));
        var unknown = new ReportingPluginExceptionDTO(new UnknownException(inner.Message, inner));

        Assert.NotEqual(unknown.ErrorCode, notFound.ErrorCode);
        Assert.Equal("Report 'r1' not found - Report 'r1' not found", notFound.ToString());
    }
}
