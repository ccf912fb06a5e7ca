/*
 * Tests _WebPage and _Static inside a real in-process ASP.NET site. The Site fixture fills a
 * temporary folder with the config, XML and static files the helpers read, then starts one
 * SiteHost over it, and xUnit shares that fixture across every test in HostedTests. Most tests
 * pass a lambda to Run, which executes it as one request and returns its result together with the
 * response status, headers and body. AccessChecks instead requests real .aspx pages through the
 * whole pipeline, and the bundle tests first write their own files into the shared folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using _m;
using Xunit;

/// <summary>
/// A small test site, with the few files its jobs read, hosted once for all the tests here.
/// </summary>
public class Site : IDisposable
{
    /// <summary>
    /// Field initialisers run before the constructor body, so MakeSite has already copied the
    /// assemblies and web.config before the files below are written and the host starts.
    /// </summary>
    public string Folder = SiteHost.MakeSite();
    public SiteHost Host;

    public Site()
    {
        // The "home" item fills {0} from the arguments; "it's" puts an apostrophe in the page name
        // and gives keywords as plain text rather than CDATA.
        SiteHost.WriteFile(Folder, "app_data/config/seo.xml", "<items>"
            + "<item page=\"home\"><title><![CDATA[{0} - Shop]]></title><keywords><![CDATA[{0}, shop]]></keywords>"
            + "<description><![CDATA[All {0}]]></description></item>"
            + "<item page=\"it's\"><title><![CDATA[Quote]]></title><keywords>plain</keywords><description/></item></items>");
        // Lists /Account with a nested /orders link; admin.aspx is left out, and AccessChecks
        // expects it to be refused.
        SiteHost.WriteFile(Folder, "app_data/modules/user.xml",
            "<project><modules><module href=\"/Account\"><links href=\"/orders\"/></module></modules></project>");
        foreach (string page in new[] { "account.aspx", "orders.aspx", "admin.aspx" })
            SiteHost.WriteFile(Folder, page, "<% _m._WebPage.ValidRequestForUsr(\"user\"); %>page");
        // Copies the atype query value into Session before NotForUser checks it.
        SiteHost.WriteFile(Folder, "staff.aspx", "<% Session[\"atype\"] = Request.QueryString[\"atype\"]; _m._WebPage.NotForUser(); %>page");
        SiteHost.WriteFile(Folder, "app_data/static/ads/300.txt", "ad");
        SiteHost.WriteFile(Folder, "app_data/static/xml/menu.xml", "<menu/>");
        SiteHost.WriteFile(Folder, "app_data/static/html/about.html", "<p>about</p>");
        SiteHost.WriteFile(Folder, "app_data/static/txt/note.txt", "note");
        Host = SiteHost.Start(Folder);
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }
}

public class HostedTests : IClassFixture<Site>
{
    /// <summary>
    /// The first agent is expected to pick the "i" bundles, the second the "c" bundles and a
    /// non-mobile answer, and the third a mobile answer.
    /// </summary>
    private const string IE = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
    private const string Chrome = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0";
    private const string IPhone = "Mozilla/5.0 (iPhone; CPU iPhone OS 6_0 like Mac OS X)";
    private Site site;

    public HostedTests(Site site)
    {
        this.site = site;
    }

    /// <summary>
    /// If the job throws, Result holds "threw:" followed by the exception type name, so the failure
    /// shows up in the assertion instead of inside the host.
    /// </summary>
    private Reply Run(Func<string> job, string page = "default.aspx", string userAgent = Chrome)
    {
        return site.Host.Run(page, userAgent, job);
    }

    [Fact]
    public void ProccessUrlDropsHandlerPrefixAndHost()
    {
        // The input is a 404.aspx address whose query holds the code, a semicolon and the full
        // requested URL; only the requested path should come back.
        Assert.Equal("/shop/item", Run(() => _WebPage.ProccessUrl("http://127.0.0.1:80/404.aspx?404;http://127.0.0.1:80/shop/item")).Result);
    }

    [Fact]
    public void AccessChecks()
    {
        // "user" gets 404 with no page body, "admin" gets the page, and a missing atype is refused
        // as well.
        Reply user = site.Host.Page("staff.aspx", "atype=user");
        Assert.Equal(404, user.Status);
        Assert.DoesNotContain("page", user.Text);
        Assert.Equal("page", site.Host.Page("staff.aspx", "atype=admin").Text);
        Assert.Equal(404, site.Host.Page("staff.aspx", "").Status);

        // These pass ValidRequestForUsr("user") even though the module href is /Account, with a
        // capital and no extension.
        Assert.Equal(200, site.Host.Page("account.aspx", "").Status);
        Assert.Equal("page", site.Host.Page("orders.aspx", "").Text);
        Reply refused = site.Host.Page("admin.aspx", "");
        Assert.Equal(404, refused.Status);
        Assert.DoesNotContain("page", refused.Text);
    }

    [Fact]
    public void MinifyRemovesWhitespaceBetweenTags()
    {
        // Minify runs before the write, so the text passes through the whitespace filter when
        // SiteHost.Run flushes the response.
        Reply reply = Run(() => { _WebPage.Minify(); HttpContext.Current.Response.Write("<p>  a \n b </p>\n  <i>c</i>"); return null; });
        Assert.Equal("<p> a b </p><i>c</i>", reply.Text);
    }

    [Fact]
    public void BundleAddressesFollowBrowserAndVersion()
    {
        // The version comes from AppVersion=7 in the site's web.config. Admin addresses start with
        // a slash; web ones do not.
        Func<string> files = () => string.Join(" ", _WebPage.cssFile(), _WebPage.jsFile(), _WebPage.cssAdminFile(), _WebPage.jsAdminFile());
        Assert.Equal("csspack/web-i_v=7 jspack/web-i_v=7 /csspack/aweb-i_v=7 /jspack/aweb-i_v=7", Run(files, userAgent: IE).Result);
        Assert.Equal("csspack/web-c_v=7 jspack/web-c_v=7 /csspack/aweb-c_v=7 /jspack/aweb-c_v=7", Run(files).Result);
    }

    /// <summary>
    /// Before decompressing, checks the headers every bundle answer carries: Last-Modified must be
    /// LastUpdatedOn from web.config in universal RFC 1123 form, and Cache-Control must begin with
    /// public.
    /// </summary>
    private string Gunzip(Reply reply, string contentType)
    {
        Assert.Equal(contentType, reply.ContentType);
        Assert.Equal("gzip", reply.Headers["Content-Encoding"]);
        Assert.Equal(DateTime.Parse("2026-01-02").ToUniversalTime().ToString("r"), reply.Headers["Last-Modified"]);
        Assert.StartsWith("public", reply.Headers["Cache-Control"]);
        return new StreamReader(new GZipStream(new MemoryStream(reply.Body), CompressionMode.Decompress)).ReadToEnd();
    }

    /// <summary>
    /// Each file's content is its own path plus a newline and tab, so the output shows which files
    /// were joined, in what order, and whether whitespace survived.
    /// </summary>
    private void WriteFiles(params string[][] lists)
    {
        foreach (string file in lists.SelectMany(list => list))
            SiteHost.WriteFile(site.Folder, file, file + "\n\t");
    }

    [Fact]
    public void CssBundles()
    {
        string[] web = { "~/css/web.css", "~/css/ui/jquery.ui.theme-minifyforweb.css", "~/css/model-box.css" };
        string[] admin = { "~/css/ui/jquery-ui-1.7.1.custom.css", "~/css/model-box.css", "~/css/tab/tab.css",
            "~/css/admin/common.css", "~/css/admin/manage.css", "~/css/tooltip/tip-yellow/tip-yellow.css",
            "~/css/tooltip/tip-violet/tip-violet.css", "~/css/tooltip/tip-darkgray/tip-darkgray.css",
            "~/css/tooltip/tip-skyblue/tip-skyblue.css", "~/css/tooltip/tip-yellowsimple/tip-yellowsimple.css",
            "~/css/tooltip/tip-twitter/tip-twitter.css", "~/css/tooltip/tip-green/tip-green.css",
            "~/css/imgcrop/jquery.Jcrop.css", "~/css/imgcrop/jquery.Jcrop.min.css", "~/css/fileupload.css" };
        WriteFiles(web, admin);
        // Replaces the model-box.css written above with a rule whose url is Img/Dot.png; the image
        // itself is saved in lower case.
        SiteHost.WriteFile(site.Folder, "css/model-box.css", "a{\n\tbackground:url('Img/Dot.png')}");
        SiteHost.WriteFile(site.Folder, "img/dot.png", "png");
        SiteHost.WriteFile(site.Folder, "css/allinone.css", "b{\n\tc:d}");
        string inlined = "a{background:url(data:image/png;base64,cG5n)}";

        // With "c", the files are joined with whitespace removed and the image url becomes an
        // unquoted data URI. With "i", whitespace still goes but the url stays as written.
        Assert.Equal("~/css/web.css~/css/ui/jquery.ui.theme-minifyforweb.css" + inlined,
            Gunzip(Run(() => { _WebPage.BindCSS("c", false); return null; }), "text/css"));
        Assert.Equal("~/css/web.css~/css/ui/jquery.ui.theme-minifyforweb.cssa{background:url('Img/Dot.png')}",
            Gunzip(Run(() => { _WebPage.BindCSS("i", false); return null; }), "text/css"));
        // With true, only css/allinone.css is sent, unchanged with its newline and tab. An empty
        // browser code gives an empty gzip body, not an error.
        Assert.Equal("b{\n\tc:d}", Gunzip(Run(() => { _WebPage.BindCSS("c", true); return null; }), "text/css"));
        Assert.Equal("", Gunzip(Run(() => { _WebPage.BindCSS("", false); return null; }), "text/css"));
        Assert.Equal(string.Concat(admin.Select(file => file == "~/css/model-box.css" ? inlined : file)),
            Gunzip(Run(() => { _WebPage.BindAdminCSS("c"); return null; }), "text/css"));
        Assert.Equal("", Gunzip(Run(() => { _WebPage.BindAdminCSS(""); return null; }), "text/css"));
    }

    [Fact]
    public void ScriptBundles()
    {
        string[] web = { "~/js/jquery/jquery-1.10.2.min.js", "~/js/jquery/jquery-1.7.1.js", "~/js/tab/jquery.easytabs.min.js",
            "~/Js/ui/jquery-ui-1.10.3.custom.min.js", "~/js/web.js", "~/Js/seeMore/seemore.min.js",
            "~/js/slider/jshashtable-2.1_src.js", "~/js/slider/jquery.numberformatter-1.2.3.js", "~/js/slider/tmpl.js",
            "~/js/slider/draggable-0.1.js", "~/js/slider/jquery.slider.js", "~/js/slider/jquery.dependClass-0.1.js" };
        string[] admin = { "~/js/jquery/jquery-1.10.2.min.js", "~/js/jquery/jquery-1.7.1.js", "~/js/dosubmit.js",
            "~/js/list.js", "~/js/modelbox/model.js", "~/Js/ui/jquery-ui-1.10.3.custom.min.js",
            "~/Js/datetime/daterangepicker.jQuery.js", "~/js/tab/jquery.easytabs.min.js", "~/Js/admin/common.js",
            "~/Js/admin/manage.js", "~/Js/tooltip/jquery.poshytip.js", "~/js/tab/jquery.smooth_tabs.js",
            "~/js/imgcrop/jquery.color.js", "~/js/imgcrop/jquery.Jcrop.js", "~/js/imgcrop/jquery.Jcrop.min.js" };
        WriteFiles(web, admin, new[] { "~/js/allinone.js" });

        // Unlike CSS, scripts keep their content as written. In the admin bundle each file is also
        // followed by Environment.NewLine.
        Assert.Equal(string.Concat(web.Select(file => file + "\n\t")),
            Gunzip(Run(() => { _WebPage.BindJs("c", false); return null; }), "application/javascript"));
        Assert.Equal("~/js/allinone.js\n\t", Gunzip(Run(() => { _WebPage.BindJs("c", true); return null; }), "application/javascript"));
        Assert.Equal("", Gunzip(Run(() => { _WebPage.BindJs("", false); return null; }), "application/javascript"));
        Assert.Equal(string.Concat(admin.Select(file => file + "\n\t" + Environment.NewLine)),
            Gunzip(Run(() => { _WebPage.BindAdminJs("c"); return null; }), "application/javascript"));
        Assert.Equal("", Gunzip(Run(() => { _WebPage.BindAdminJs(""); return null; }), "application/javascript"));
    }

    [Fact]
    public void SeoHeadTags()
    {
        // The title takes the second argument, as its capital C shows; lines are joined with
        // Environment.NewLine.
        Assert.Equal("<title>Cars - Shop</title>" + Environment.NewLine + "<meta name=\"keywords\" content=\"cars, shop\"/>"
            + Environment.NewLine + "<meta name=\"description\" content=\"All cars\"/>",
            Run(() => _WebPage.GetSeoContent("home", "Cars", "cars", "cars")).Result);
        // Names that match no item give "empty list", including names that contain quotes. "it's"
        // still finds its own item, and its plain-text keywords come out empty.
        Assert.Equal("empty list", Run(() => _WebPage.GetSeoContent("none", "a", "b", "c")).Result);
        Assert.Equal("empty list", Run(() => _WebPage.GetSeoContent("x' or '1'='1", "a", "b", "c")).Result);
        Assert.Equal("empty list", Run(() => _WebPage.GetSeoContent("a'b\"c", "a", "b", "c")).Result);
        Assert.StartsWith("<title>Quote</title>" + Environment.NewLine + "<meta name=\"keywords\" content=\"\"/>",
            Run(() => _WebPage.GetSeoContent("it's", "a", "b", "c")).Result);
    }

    [Fact]
    public void MobileDeviceCheck()
    {
        Assert.Equal("True", Run(() => _WebPage.IsMobileDevice().ToString(), userAgent: IPhone).Result);
        Assert.Equal("False", Run(() => _WebPage.IsMobileDevice().ToString()).Result);
        // A missing User-Agent should give False rather than an exception, which Run would report
        // as "threw:".
        Assert.Equal("False", Run(() => _WebPage.IsMobileDevice().ToString(), userAgent: null).Result);
    }

    [Fact]
    public void RedirectAndCacheAnswers()
    {
        Reply moved = Run(() => { _WebPage.MovedPermanently("/new-place"); return null; });
        Assert.Equal(301, moved.Status);
        Assert.Equal("/new-place", moved.Headers["Location"]);
        Reply notModified = Run(() => { _WebPage.NotModified(); return null; });
        Assert.Equal(304, notModified.Status);
        Assert.True(notModified.Headers.ContainsKey("Expires"));
    }

    [Fact]
    public void StaticContentFiles()
    {
        Assert.Equal("ad|<menu/>|<p>about</p>|note",
            Run(() => string.Join("|", _Static.GetAd("300"), _Static.GetXml("menu"), _Static.GetHtml("about"), _Static.GetTxt("note"))).Result);
        // A name that climbs out of the txt folder to the existing ads/300.txt should give null,
        // not that file's text.
        Assert.Equal("True", Run(() => (_Static.GetTxt("../ads/300") == null).ToString()).Result);
    }
}
