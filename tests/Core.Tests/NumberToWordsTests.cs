using System;
using System.Globalization;
using Grapecity.Enterprise.NumberToWords;
using Xunit;

public class NumberToWordsTests
{
    [Theory]
    [InlineData("en-US", "one thousand two hundred and thirty-four point five")]
    [InlineData("zh-CN", "壹仟贰佰叁拾肆点伍")]
    [InlineData("ja-JP", "壱阡弐百参拾四.伍")]
    [InlineData("pl-PL", "jeden tysiąc dwieście trzydzieści cztery")]
    public void SpellsNumberInCulture(string culture, string expected)
    {
        Assert.Equal(expected, NumberFormatter.NumberToWords(1234.5, new CultureInfo(culture)));
    }

    [Fact]
    public void UnknownCultureFallsBackToEnglishAndNaNIsRejected()
    {
        Assert.Equal("twenty-one", NumberFormatter.NumberToWords(21, new CultureInfo("fr-FR")));
        Assert.Throws<ArgumentException>(() => NumberFormatter.NumberToWords(double.NaN));
    }
}
