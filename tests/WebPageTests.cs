/*
 * Checks _WebPage's XML listing, rel next/prev link and CSS class helpers, plus
 * _Strings.MakeEmptyXml, with no hosted site.
 */
using System.Web.UI.WebControls;
using _m;
using Xunit;

public class WebPageTests
{
    [Fact]
    public void XmlListings()
    {
        // A root with no children, self-closed or holding only an error element counts as empty,
        // even with padding around it; anything else comes back unchanged.
        Assert.Equal("", _Strings.MakeEmptyXml(" <items></items> "));
        Assert.Equal("", _Strings.MakeEmptyXml("<items/>"));
        Assert.Equal("", _Strings.MakeEmptyXml("<items><error>none</error></items>"));
        Assert.Equal("<items><item/></items>", _Strings.MakeEmptyXml("<items><item/></items>"));

        // Three items at two per page round up to two pages.
        Assert.Equal(2, _WebPage.TotlnNofPages("<items><item/><item/><item/></items>", 2));
        Assert.Equal(0, _WebPage.TotlnNofPages("<items></items>", 2));

        Assert.Equal("2026-01-02", _WebPage.XmlLastModified("<items><pageupdatedate>2026-01-02</pageupdatedate></items>"));
        // Only a pageupdatedate under an items root is read; any other root, or empty text, gives
        // an empty string.
        Assert.Equal("", _WebPage.XmlLastModified("<list><pageupdatedate>2026-01-02</pageupdatedate></list>"));
        Assert.Equal("", _WebPage.XmlLastModified(""));
    }

    [Fact]
    public void RelNextPrevLinks()
    {
        // Page 0 counts as page 1, and a previous link to page 1 is the bare URL with no query.
        Assert.Equal("<link rel=\"next\" href=\"/list?page=2\" >", _WebPage.GetSeoLink("/list", 0, 3));
        Assert.Equal("<link rel=\"next\" href=\"/list?page=3\" ><link rel=\"prev\" href=\"/list\" >", _WebPage.GetSeoLink("/list", 2, 3));
        Assert.Equal("<link rel=\"next\" href=\"/list?page=4\" ><link rel=\"prev\" href=\"/list?page=2\" >", _WebPage.GetSeoLink("/list", 3, 4));
        Assert.Equal("<link rel=\"prev\" href=\"/list?page=2\" >", _WebPage.GetSeoLink("/list", 3, 3));
        Assert.Equal("<link rel=\"prev\" href=\"/list\" >", _WebPage.GetSeoLink("/list", 2, 2));
        Assert.Equal("", _WebPage.GetSeoLink("/list", 1, 1));
    }

    [Fact]
    public void CssClassesOnControls()
    {
        Label label = new Label();
        _WebPage.AddCssClass(label, "a");
        _WebPage.AddCssClass(label, "b");
        // Adding a class that is already present does nothing, and removing one also drops the
        // extra spaces.
        _WebPage.AddCssClass(label, "a");
        Assert.Equal("a b", label.CssClass);
        label.CssClass = "  a  b c";
        _WebPage.RemoveCssClass(label, "b");
        Assert.Equal("a c", label.CssClass);
    }
}
