using Grapecity.Enterprise.CotWorker.Services;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace Cot.Tests;

public class ConversionTests
{
    private static object Convert(Type origin, string type, object value) => CotDataTypeConversion.MakeValueConverter(origin, type).Converter(value);

    [Fact]
    public void Values_are_converted_to_their_cot_types()
    {
        // Type names match without regard to case; numbers widen to double.
        var number = CotDataTypeConversion.MakeValueConverter(typeof(int), "NUMBER");
        Assert.Equal(CotColumnLogicalDataType.Number, number.LogicalDataType);
        Assert.Equal(3.0, number.Converter(3));
        Assert.Equal(2.5, Convert(typeof(string), "number", "2.5"));

        // Nulls become DBNull; "n/a" only for plain strings.
        Assert.Same(DBNull.Value, Convert(typeof(int), "number", null));
        Assert.Same(DBNull.Value, Convert(typeof(string), "datetime", "N/A"));
        Assert.Equal("n/a", Convert(typeof(string), "string", "n/a"));

        // Date keeps the date part of a DateTime; offsets become UTC.
        Assert.Equal(new DateTime(2021, 3, 4), Convert(typeof(DateTime), "date", new DateTime(2021, 3, 4, 17, 30, 0)));
        Assert.Equal(new DateTime(2021, 3, 4, 8, 0, 0), Convert(typeof(DateTimeOffset), "datetime", new DateTimeOffset(2021, 3, 4, 10, 0, 0, TimeSpan.FromHours(2))));

        // Binary is carried as base64 text; booleans parse from text.
        Assert.Equal("QUI=", Convert(typeof(string), "binary", "AB"));
        Assert.Equal(true, Convert(typeof(string), "boolean", "True"));

        var guid = Guid.NewGuid();
        Assert.Equal(guid.ToString(), Convert(typeof(Guid), "guid", guid));
        Assert.Equal(CotColumnLogicalDataType.Guid, CotDataTypeConversion.MakeValueConverter(typeof(Guid), "guid").LogicalDataType);
    }

    [Fact]
    public void Unknown_types_and_too_long_guids_are_refused()
    {
        Assert.Throws<InvalidOperationException>(() => CotDataTypeConversion.MakeValueConverter(typeof(int), "money"));
        Assert.Throws<InvalidOperationException>(() => CotDataTypeConversion.MakeValueConverter(typeof(int), ""));
        Assert.Throws<FormatException>(() => Convert(typeof(string), "guid", new string('a', 37)));
        Assert.Throws<FormatException>(() => Convert(typeof(string), "number", "abc"));
    }
}
