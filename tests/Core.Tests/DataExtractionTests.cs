using System;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Xunit;

public class DataExtractionTests
{
    [Fact]
    public void SchemaNamesFollowTheExtractedPrefixRules()
    {
        Assert.Equal("Extractedds1V3", DataExtractorBase.GetLocalStorageSchemaName("ds1", 3));
        Assert.Equal("Extractedds1V3", DataExtractorBase.GetActualLocalStorageSchemaName("ds1V3"));
        Assert.Equal("Extractedds1", DataExtractorBase.GetActualLocalStorageSchemaName("ds1"));
        Assert.Throws<InvalidOperationException>(() => DataExtractorBase.GetActualLocalStorageSchemaName("aVbVc"));
    }
}
