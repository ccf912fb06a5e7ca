/*
 * Calls the text helpers of _Strings and _WebPage directly, with no hosted site.
 */
using System;
using _m;
using Xunit;

public class StringsTests
{
    [Fact]
    public void SeoSlugsAndCleanUp()
    {
        // Text is lowercased and punctuation dropped, and each run of spaces and hyphens becomes
        // one hyphen, with none at the ends. ResolveSeoUrl drops the hyphens and spaces as well.
        Assert.Equal("hello-world-test", new _Strings().createSEOTitle(" Hello, World! -- Test "));
        Assert.Equal("red-car", _WebPage.MakeSeoUrl("Red Car!"));
        Assert.Equal("redcar1", _WebPage.ResolveSeoUrl("red-car 1!"));
        Assert.Equal("a & b", _Strings.ValidSEO("a &amp; b"));
        Assert.Equal("abc1", _Strings.RemoveSpecialChar("a-b c!1"));
    }

    [Fact]
    public void TextFormatting()
    {
        Assert.Equal(Environment.NewLine, _Strings.NL());
        Assert.Equal("\t\t\t", _Strings.Tab(3));
        Assert.Equal("Hello World", _Strings.FirstCapital("hello world"));
        // A space goes before the last three characters; a three-character code is left as it is.
        Assert.Equal("SW1A 1AA", _Strings.UkPostcode("SW1A1AA"));
        Assert.Equal("1AA", _Strings.UkPostcode("1AA"));
        Assert.Equal("café", _Strings.UTF8("café"));
    }

    [Fact]
    public void RomanNumeralsAndTheirRange()
    {
        Assert.Equal("MCMXCIV", _Strings.ToRoman(1994));
        Assert.Equal("MMMCMXCIX", _Strings.ToRoman(3999));
        // The accepted range is 0 to 3999, and zero gives an empty string.
        Assert.Equal("", _Strings.ToRoman(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => _Strings.ToRoman(-1));
        Assert.Throws<ArgumentOutOfRangeException>(() => _Strings.ToRoman(4000));
    }

    [Fact]
    public void PagingLinksAtFirstMiddleAndLastPage()
    {
        // With 10 pages, the window starts at the current page minus half the window size and is
        // clamped to the pages that exist: page 7 gives 5 to 9, page 1 gives 1 to 5, and page 10
        // gives 8 to 10. A page past the end acts as the last page. Next is the page after the
        // window, and last appears only when it differs from next.
        Assert.Equal(new[] { "middle:1", "middle:2", "middle:3", "middle:4", "middle:5", "next:6", "last:10" },
            _Strings.PagingLinksAll(100, 10, 1, 5));
        Assert.Equal(new[] { "first:1", "previous:4", "middle:5", "middle:6", "middle:7", "middle:8", "middle:9", "next:10" },
            _Strings.PagingLinksAll(100, 10, 7, 5));
        Assert.Equal(new[] { "first:1", "previous:7", "middle:8", "middle:9", "middle:10" },
            _Strings.PagingLinksAll(100, 10, 10, 5));
        Assert.Equal(new[] { "middle:1" }, _Strings.PagingLinksAll(5, 10, 1, 5));
        Assert.Equal(new[] { "middle:1", "middle:2", "middle:3", "middle:4", "next:5", "last:10" },
            _Strings.PagingLinksAll(100, 10, 3, 4));
        Assert.Equal(new[] { "first:1", "previous:7", "middle:8", "middle:9", "middle:10" },
            _Strings.PagingLinksAll(100, 10, 20, 5));

        // Previous is left out on page 1 and next on the last page; a single page gives no links.
        Assert.Equal(new[] { "next:2" }, _Strings.PagingLinksNP(100, 10, 1));
        Assert.Equal(new[] { "previous:4", "next:6" }, _Strings.PagingLinksNP(100, 10, 5));
        Assert.Equal(new[] { "previous:9" }, _Strings.PagingLinksNP(100, 10, 10));
        Assert.Empty(_Strings.PagingLinksNP(5, 10, 1));
    }

    [Fact]
    public void PageCountAndSummary()
    {
        Assert.Equal(5, _Strings.TotalPageCount(45, 10));
        // The range end is cut to the total: page 3 at 10 per page over 25 items shows 21 to 25.
        Assert.Equal("21-25 out of 25", _Strings.pagingSummary(25, 10, 3));
        Assert.Equal("1-10 out of 25", _Strings.pagingSummary(25, 10, 1));
    }

    [Fact]
    public void EmptyPerPageCountThrows()
    {
        // Zero per page reaches an integer division and throws rather than returning a count.
        Assert.Throws<DivideByZeroException>(() => _Strings.TotalPageCount(45, 0));
        Assert.Throws<DivideByZeroException>(() => _Strings.PagingLinksAll(45, 0, 1, 5));
        Assert.Throws<DivideByZeroException>(() => _Strings.PagingLinksNP(45, 0, 1));
    }

    [Fact]
    public void UrlChecks()
    {
        Assert.Equal(3, _Strings.SlashCount("/a/b/c"));
        Assert.True(_Strings.HasDot("/a/b.aspx"));
        Assert.False(_Strings.HasDot("/a/b"));
        string[] escapes = { "/css/", "/JS/" };
        // The prefix match ignores case, and an escape that appears later in the path does not
        // count.
        Assert.True(_WebPage.IsNotAppFile(escapes, "/js/app.js"));
        Assert.False(_WebPage.IsNotAppFile(escapes, "/page/css/"));
    }
}
