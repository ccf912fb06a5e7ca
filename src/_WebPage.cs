/*
 * Static helpers for ASP.NET pages: fetching text and images over HTTP, sending HTML mail through
 * an SMTP server on localhost, editing a control's CSS class list, building SEO slugs, rel
 * prev/next links and head tags, and stopping requests by session account type or by per-account
 * link lists. The Bind* methods read a list of CSS or script files under the site root, join them,
 * gzip the bytes straight into the current response and mark it publicly cacheable for a year.
 * Most methods read HttpContext.Current, so they work only while a request is being handled.
 * _Static maps a name to a file under a fixed folder and gives null when the resolved path leaves
 * that folder.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Net;
using System.IO;
using System.IO.Compression;

namespace _m {
    /// <summary>
    /// Stateless holder of static methods; it keeps no fields, so every call depends only on its
    /// arguments, the current request and the configuration it reads.
    /// </summary>
    public class _WebPage
    {
        #region "xml"

        /// <summary>
        /// Returns the whole response body as text, or "error:" followed by the exception message
        /// on any failure, so callers must test for that prefix; a body that itself begins with
        /// "error:" looks the same. The reader has no explicit encoding, so StreamReader's UTF-8
        /// default with byte-order-mark detection applies.
        /// </summary>
        public static string GetData(string url)
        {
            WebResponse myWebResponse = null;
            try
            {
                WebRequest myWebRequest = WebRequest.Create(url);
                myWebRequest.Timeout = 25000;
                myWebResponse = myWebRequest.GetResponse();
                StreamReader sr = new StreamReader(myWebResponse.GetResponseStream());
                string d = sr.ReadToEnd();
                myWebResponse.Close();
                return d;
            }
            catch (Exception e)
            {
                // If GetResponse itself threw, as on a timeout or an HTTP error status, nothing
                // was assigned and there is nothing to close.
                if (myWebResponse != null)
                    myWebResponse.Close();
                return "error:" + e.Message;
            }
        }
        /// <summary>
        /// Returns null on any failure. On success the image is read from a copy of the response
        /// in memory, so it does not depend on the closed response stream.
        /// </summary>
        public static System.Drawing.Image DownloadImageFromUrl(string imageUrl)
        {
            System.Drawing.Image image = null;
            System.Net.WebResponse webResponse = null;

            try
            {
                // The cast to HttpWebRequest throws for schemes such as file:, and the catch below
                // turns that into a null result like any other failure.
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(imageUrl);
                webRequest.AllowWriteStreamBuffering = true;
                webRequest.Timeout = 30000;

                webResponse = webRequest.GetResponse();

                // The memory stream is left open on purpose: Image.FromStream needs its source
                // stream to stay open for as long as the image is used.
                System.IO.Stream stream = new System.IO.MemoryStream();
                webResponse.GetResponseStream().CopyTo(stream);

                image = System.Drawing.Image.FromStream(stream);

                webResponse.Close();
            }
            catch (Exception)
            {
                if (webResponse != null)
                    webResponse.Close();
                return null;
            }

            return image;
        }



        #endregion

        #region "mail"
        public static string SendMessage(string sToEmail, string sFromEmail, string sSubject, string sMailContent, string responsemessage)
        {
            string r = "";
            string bccemail = _a._Config.EmailAddressForCopyMail.Trim();
            try
            {
                System.Net.Mail.MailMessage email_Message = new System.Net.Mail.MailMessage();
                email_Message.From = new System.Net.Mail.MailAddress(sFromEmail);
                foreach (string address in sToEmail.Split(';'))
                {
                    if (address.Trim() != "")
                        email_Message.To.Add(address.Trim());

                }
                if (bccemail != "")
                    email_Message.Bcc.Add(bccemail);

                email_Message.IsBodyHtml = true;
                email_Message.Priority = System.Net.Mail.MailPriority.Normal;
                email_Message.Subject = sSubject;
                email_Message.Body = sMailContent;

                // SmtpClient built from a host name alone uses the default SMTP port 25.
                System.Net.Mail.SmtpClient MailClient = new System.Net.Mail.SmtpClient("localhost");
                MailClient.Send(email_Message);
                r = responsemessage;
            }
            catch (Exception ex)
            {
                r = "failed:" + ex.Message;
            }
            return r;
        }
        /// <summary>
        /// Works like SendMessage and also attaches each non-empty path in attachfiles. A missing
        /// file makes the Attachment constructor throw inside the try, so nothing is sent and
        /// "failed:" is returned; a null attachfiles array fails the same way.
        /// </summary>
        public static string SendMailAttachMent(string sToEmail, string sFromEmail, string sSubject, string sMessageContent, string[] attachfiles, string responsemessage)
        {
            string r = "";
            string bccemail = _a._Config.EmailAddressForCopyMail.Trim();
            // The attachments are disposed at the end, which closes their files. Mono's
            // MailMessage.Dispose does not do that, so the collection is disposed itself.
            System.Net.Mail.MailMessage email_Message = new System.Net.Mail.MailMessage();
            try
            {
                email_Message.From = new System.Net.Mail.MailAddress(sFromEmail);
                foreach (string address in sToEmail.Split(';'))
                {
                    if (address.Trim() != "")
                        email_Message.To.Add(address.Trim());
                }
                if (bccemail != "")
                    email_Message.Bcc.Add(bccemail);

                // Attachments are opened in array order and each holds its file open until the
                // collection is disposed in the finally block, which runs on failure too.
                foreach (string file in attachfiles)
                {
                    if (file != "")
                        email_Message.Attachments.Add(new System.Net.Mail.Attachment(file));
                }

                email_Message.IsBodyHtml = true;
                email_Message.Priority = System.Net.Mail.MailPriority.Normal;
                email_Message.Subject = sSubject;
                email_Message.Body = sMessageContent;

                System.Net.Mail.SmtpClient MailClient = new System.Net.Mail.SmtpClient("localhost");
                MailClient.Send(email_Message);
                r = responsemessage;
            }
            catch (Exception ex)
            {
                r = "failed:" + ex.Message;
            }
            finally
            {
                email_Message.Attachments.Dispose();
            }

            return r;
        }
        #endregion

        #region "screen"

        /// <summary>
        /// Passes all five arguments unchanged and in the same order to the thumbnail generator and
        /// returns its bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GetPageImage(string fullurl, int pagewidth, int pageheight, int imgwidth, int imgheight)
        {
            return WebsiteThumbnail.WebsiteThumbnailImageGenerator.GetWebSiteThumbnail(fullurl, pagewidth, pageheight, imgwidth, imgheight);
        }

        #endregion

        #region "control css"
        /// <summary>
        /// Splits the current class string on spaces, dropping empty entries, appends cssClass only
        /// if an equal entry (case-sensitive) is missing, then joins with single spaces. Example: "
        /// btn   big " plus "active" gives "btn big active"; adding "big" again gives "btn big". An
        /// empty CssClass just becomes cssClass.
        /// </summary>
        public static void AddCssClass(System.Web.UI.WebControls.WebControl control, string cssClass)
        {

            List<string> classes;

            if (!string.IsNullOrEmpty(control.CssClass))
            {
                classes = control.CssClass.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!classes.Contains(cssClass))
                    classes.Add(cssClass);
            }
            else
            {
                classes = new List<string>() { cssClass };
            }

            control.CssClass = string.Join(" ", classes.ToArray());

        }
        /// <summary>
        /// List.Remove drops only the first match, so removing "a" from "a b a" leaves "b a".
        /// Spacing is normalised even when the class is absent: "x  y" becomes "x y".
        /// </summary>
        public static void RemoveCssClass(System.Web.UI.WebControls.WebControl control, string cssClass)
        {

            List<string> classes = new List<string>();
            if (!string.IsNullOrEmpty(control.CssClass))
            {
                classes = control.CssClass.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            classes.Remove(cssClass);
            control.CssClass = string.Join(" ", classes.ToArray());
        }
        #endregion

        #region "browsing module"

        /// <summary>
        /// Strips every character outside ASCII letters and digits, hyphens included, and keeps
        /// case: "Red Car!" gives "RedCar" and the slug "red-car" gives "redcar".
        /// </summary>
        public static string ResolveSeoUrl(string url)
        {
            return Regex.Replace(url, "[^a-zA-Z0-9]+", "", RegexOptions.Compiled);
        }
        /// <summary>
        /// A leading or trailing space leaves a hyphen at that end: " Car " becomes
        /// "000000Car000000", then "-Car-", then "-car-". Letters outside ASCII are dropped, so
        /// "Café" gives "caf".
        /// </summary>
        public static string MakeSeoUrl(string url)
        {
            // Spaces become a six-zero marker before the non-alphanumeric characters are removed,
            // then each run of markers becomes one hyphen: "Red Car!" gives "red-car". Runs of
            // zeros that are really in the text also turn into hyphens.
            return Regex.Replace(Regex.Replace(url.Replace(" ", "000000"), "[^a-zA-Z0-9]+", "", RegexOptions.Compiled).Replace("000000", "-"), "-+", "-").ToLower();
        }

        /// <summary>
        /// Builds rel next/prev link tags for a paged list, where page 1 is orgUrl with no query
        /// and page N is orgUrl?page=N; page 0 is treated as 1. Example with orgUrl "/list": page 3
        /// of 5 gives next "/list?page=4" and prev "/list?page=2"; page 2 of 5 gives prev "/list";
        /// page 5 of 5 gives only prev; page 1 of 1, a page above totalpages, or a negative page
        /// gives an empty string.
        /// </summary>
        public static string GetSeoLink(string orgUrl, int cur_pageno, int totalpages)
        {
            if (cur_pageno == 0)
                cur_pageno = 1;

            StringBuilder seoLink = new StringBuilder();
            try
            {
                //we are in the middle
                if ((cur_pageno < totalpages) && (cur_pageno > 1))
                {
                    seoLink.Append(string.Format("<link rel=\"next\" href=\"{0}\" >", orgUrl + "?page=" + (cur_pageno + 1).ToString()));
                    if (cur_pageno == 2)         //prev that page removes the page ref as first page
                        seoLink.Append(string.Format("<link rel=\"prev\" href=\"{0}\" >", orgUrl));
                    else
                        seoLink.Append(string.Format("<link rel=\"prev\" href=\"{0}\" >", orgUrl + "?page=" + (cur_pageno - 1).ToString()));
                }

                //last one
                if ((cur_pageno == totalpages) && (cur_pageno > 1))
                {
                    // On the last page the prev link points to the bare URL when that previous
                    // page is page 1.
                    seoLink.Append(string.Format("<link rel=\"prev\" href=\"{0}\" >", cur_pageno == 2 ? orgUrl : orgUrl + "?page=" + (cur_pageno - 1).ToString()));
                }

                //first one
                if ((cur_pageno == 1) && (cur_pageno < totalpages))
                {
                    seoLink.Append(string.Format("<link rel=\"next\" href=\"{0}\" >", orgUrl + "?page=" + (cur_pageno + 1).ToString()));
                }

                //single page, no links
                if ((cur_pageno == 1) && (cur_pageno == totalpages))
                {
                }

            }
            catch (Exception)
            {

            }

            return seoLink.ToString();
        }
        /// <summary>
        /// Counts the item elements directly under the root items element and divides by
        /// resultperpage, rounding up in decimal: 23 items at 10 per page gives 2.3, so 3 pages. A
        /// resultperpage of 0, an unparsable string or a root that is not items throws inside the
        /// try, which returns 0.
        /// </summary>
        public static int TotlnNofPages(string xmldata, int resultperpage)
        {
            int totalpages = 0;
            try
            {
                XDocument xmlDocument = XDocument.Parse(xmldata);
                int totalrecords = xmlDocument.Element("items").Elements("item").Count();
                if (totalrecords > 0)
                    totalpages = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(totalrecords) / resultperpage));
                else
                    totalpages = 0;
            }
            catch (Exception ex)
            {
                // The exception message is written straight into the current response body as well
                // as returning 0.
                HttpContext.Current.Response.Write(ex.Message);
                totalpages = 0;
            }
            return totalpages;
        }

        #endregion

        #region "common"


        /// <summary>
        /// The account-type comparisons are case-sensitive, so a session value of "User" falls into
        /// the empty branch and the request goes on.
        /// </summary>
        public static void NotForUser()
        {
            if (System.Web.HttpContext.Current.Session["atype"] != null)
            {
                // Only "user" and "agent" sessions get a 404, as do requests with no account type
                // at all. Other types fall into the empty branch. A 404 also ends the response, so
                // the page is not sent.
                if ((System.Web.HttpContext.Current.Session["atype"].ToString() != "user") &&
                    (System.Web.HttpContext.Current.Session["atype"].ToString() != "agent"))
                {
                }
                else
                {
                    System.Web.HttpContext.Current.Response.StatusCode = 404;
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            else
            {
                System.Web.HttpContext.Current.Response.StatusCode = 404;
                System.Web.HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Wraps the current response filter, so output written after this call passes through the
        /// whitespace filter and then through whatever filter was already set; calling it twice
        /// stacks two wrappers.
        /// </summary>
        public static void Minify()
        {
            HttpContext.Current.Response.Filter = new _MinifyHTML.WhitespaceFilter(HttpContext.Current.Response.Filter);
        }
        /// <summary>
        /// Gives a site-root-less path for the public stylesheet bundle: the "-i" variant when the
        /// browser capabilities report "IE", "-c" for every other browser. AppVersion is part of
        /// the path, so each new version yields a new URL.
        /// </summary>
        public static string cssFile()
        {
            string filepath = "";
            HttpBrowserCapabilities browser = HttpContext.Current.Request.Browser;
            switch (browser.Browser)
            {
                case "IE":
                    filepath = "csspack/web-i_v=" + _a._Config.AppVersion;
                    break;
                default:
                    filepath = "csspack/web-c_v=" + _a._Config.AppVersion;
                    break;
            }

            return filepath;
        }
        /// <summary>
        /// Same selection as cssFile for the script bundle, also without a leading slash.
        /// </summary>
        public static string jsFile()
        {
            string filepath = "";
            HttpBrowserCapabilities browser = HttpContext.Current.Request.Browser;
            switch (browser.Browser)
            {
                case "IE":
                    filepath = "jspack/web-i_v=" + _a._Config.AppVersion;
                    break;
                default:
                    filepath = "jspack/web-c_v=" + _a._Config.AppVersion;
                    break;
            }

            return filepath;
        }

        /// <summary>
        /// Admin stylesheet bundle path; unlike cssFile it starts with a slash, so it resolves from
        /// the site root.
        /// </summary>
        public static string cssAdminFile()
        {
            string filepath = "";
            HttpBrowserCapabilities browser = HttpContext.Current.Request.Browser;
            switch (browser.Browser)
            {
                case "IE":
                    filepath = "/csspack/aweb-i_v=" + _a._Config.AppVersion;
                    break;
                default:
                    filepath = "/csspack/aweb-c_v=" + _a._Config.AppVersion;
                    break;
            }

            return filepath;
        }
        /// <summary>
        /// Admin script bundle path, chosen by the same IE test and rooted like cssAdminFile.
        /// </summary>
        public static string jsAdminFile()
        {
            string filepath = "";
            HttpBrowserCapabilities browser = HttpContext.Current.Request.Browser;
            switch (browser.Browser)
            {
                case "IE":
                    filepath = "/jspack/aweb-i_v=" + _a._Config.AppVersion;
                    break;
                default:
                    filepath = "/jspack/aweb-c_v=" + _a._Config.AppVersion;
                    break;
            }

            return filepath;
        }

        /// <summary>
        /// Reads seo.xml from disk on every call and selects item elements whose page attribute
        /// equals pagekey. No match returns the text "empty list"; any exception, such as a missing
        /// file or a missing title element, appends its message instead, after whatever earlier
        /// items already produced.
        /// </summary>
        public static string GetSeoContent(string pagekey, string vartitle, string varkeywords, string vardescription)
        {
            StringBuilder content = new StringBuilder();
            try
            {
                string seofile = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath("~/app_data/config/seo.xml"));
                // XPathLiteral quotes the key so that apostrophes or double quotes in it cannot
                // break the expression.
                System.Xml.XmlNodeList _list = _Xml.NodeList(seofile, "/items/item[@page=" + XPathLiteral(pagekey) + "]");
                if (_list == null || _list.Count == 0)
                {
                    content.Append("empty list");
                }
                else
                {
                    // Each matching item adds a title, a keywords meta tag and a description meta
                    // tag, so several matches repeat all three. Each stored text is first placed
                    // in its tag and the result is then used as a format string for the matching
                    // argument: CDATA "{0} | Shop" with vartitle "Shoes" becomes "<title>{0} |
                    // Shop</title>" and then "<title>Shoes | Shop</title>". A stray brace in the
                    // stored text makes the outer Format throw, which ends in the catch.
                    foreach (XmlNode node in _list)
                    {
                        string titletag = "";
                        string keywordstag = "";
                        string descriptionstag = "";

                        // Only the first child node is checked; if whitespace text comes before
                        // the CDATA section, that child is plain text and the value stays empty.
                        XmlNode _title = node["title"].ChildNodes[0];
                        if (_title is XmlCDataSection)
                        {
                            XmlCDataSection _cdata = _title as XmlCDataSection;
                            titletag = _cdata.Value;
                        }
                        XmlNode _keyword = node["keywords"].ChildNodes[0];
                        if (_keyword is XmlCDataSection)
                        {
                            XmlCDataSection _cdata = _keyword as XmlCDataSection;
                            keywordstag = _cdata.Value;
                        }
                        XmlNode _description = node["description"].ChildNodes[0];
                        if (_description is XmlCDataSection)
                        {
                            XmlCDataSection _cdata = _description as XmlCDataSection;
                            descriptionstag = _cdata.Value;
                        }

                        //assign has html tag
                        content.Append(String.Format(String.Format("<title>{0}</title>", titletag), vartitle));
                        content.Append(_Strings.NL());
                        content.Append(String.Format(String.Format("<meta name=\"keywords\" content=\"{0}\"/>", keywordstag), varkeywords));
                        content.Append(_Strings.NL());
                        content.Append(String.Format(String.Format("<meta name=\"description\" content=\"{0}\"/>", descriptionstag), vardescription));


                    }
                }
            }
            catch (Exception ex)
            {
                content.Append(ex.Message);
            }

            return content.ToString();
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the value is wrapped in whichever
        /// quote it lacks. If it holds both, it is split on apostrophes and rebuilt with concat:
        /// a'b"c becomes concat('a',"'",'b"c'). Null is treated as an empty string.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = "";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// True when the user agent contains any of the four tokens (case-sensitive) or the browser
        /// capabilities report a mobile device. A missing user agent makes Contains throw, and the
        /// catch then returns false even if the capabilities say mobile.
        /// </summary>
        public static bool IsMobileDevice()
        {
            try
            {
                string _useragent = HttpContext.Current.Request.UserAgent;
                if (_useragent.Contains("BlackBerry") || _useragent.Contains("iPhone") ||
                    _useragent.Contains("Android") || _useragent.Contains("Nokia") ||
                     System.Web.HttpContext.Current.Request.Browser.IsMobileDevice)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// The whole status line is set as one string and newurl goes into Location exactly as
        /// given, without being resolved against the request.
        /// </summary>
        public static void MovedPermanently(string newurl)
        {
            System.Web.HttpContext.Current.Response.Status = "301 Moved Permanently";
            System.Web.HttpContext.Current.Response.AddHeader("Location", newurl);
            // now end the request to ensure that no other headers are added.
            System.Web.HttpContext.Current.Response.End();
        }
        /// <summary>
        /// Sets a 304 status with an expiry 30 days out but does not end the response; stopping
        /// further output is left to the caller.
        /// </summary>
        public static void NotModified()
        {
            System.Web.HttpContext.Current.Response.Cache.SetExpires(DateTime.Now.AddDays(30.0));
            System.Web.HttpContext.Current.Response.StatusCode = 304;
            System.Web.HttpContext.Current.Response.StatusDescription = "Not Modified";
        }

        public static string ProccessUrl(string url)
        {
            Uri uri = System.Web.HttpContext.Current.Request.Url;
            string absoluteUrl = uri.Scheme + Uri.SchemeDelimiter + uri.Host + ":" + uri.Port;
            return url.Replace("/404.aspx?404;", "").Replace(absoluteUrl, "");
        }
        /// <summary>
        /// True when url starts with any of the prefixes in Escapes, compared case-insensitively,
        /// so "/Images/a.png" matches "/images/". An empty Escapes array gives false; an empty
        /// prefix matches every url.
        /// </summary>
        public static bool IsNotAppFile(string[] Escapes, string url)
        {
            bool valid = false;
            //check escape files
            foreach (string escape in Escapes)
            {
                if (url.ToLower().StartsWith(escape.ToLower()))
                {
                    return true;
                }
            }
            return valid;
        }
        /// <summary>
        /// Reads the whole file into memory and base64-encodes it; a missing file throws to the
        /// caller. A file with no extension gives "data:image/;base64,...".
        /// </summary>
        public static string GetDataImageUrl(string imgFile, bool fullpath)
        {
            if (fullpath)
            {
                // The MIME subtype is taken from the file extension, so ".jpg" gives image/jpg.
                // Without fullpath, the path is mapped from the site root first.
                return "data:image/" + Path.GetExtension(imgFile).Replace(".", "")
                       + ";base64," + Convert.ToBase64String(File.ReadAllBytes(imgFile));
            }
            else
            {
                return "data:image/" + Path.GetExtension(imgFile).Replace(".", "")
                       + ";base64," + Convert.ToBase64String(File.ReadAllBytes(System.Web.HttpContext.Current.Server.MapPath(imgFile)));
            }
        }
        /// <summary>
        /// Always re-encodes the image as PNG, whatever format it was loaded from.
        /// </summary>
        public static string GetDataImageUrl(System.Drawing.Image img)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

            return "data:image/png" + ";base64," + Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Matches only the exact text "background:url(" with no space after the colon, so
        /// "background: url(" and "background-image:url(" are left alone. Each captured path is
        /// lowercased, stripped of quotes, mapped through Server.MapPath and inlined. Replace works
        /// on the whole text, so url("/img/a.png") becomes url(data:image/png;base64,...) at every
        /// place that same path appears. A missing image throws to the caller.
        /// </summary>
        public static string GetDataImageCss(string _strfiledata)
        {
            MatchCollection matches = Regex.Matches(_strfiledata, "background:url\\((.*?)\\)");

            string tmpimageurl = "";
            foreach (Match match1 in matches)
            {
                tmpimageurl = match1.Groups[1].Value.ToLower().Replace("\"", "").Replace("'", "");
                _strfiledata = _strfiledata.Replace(match1.Groups[1].Value, GetDataImageUrl(tmpimageurl, false));
            }
            return _strfiledata;

        }

        /// <summary>
        /// Sends the public stylesheet bundle gzipped. An empty _useragent adds no files: with
        /// minify the lookup of _filepaths[0] then throws, and without it an empty gzip body is
        /// sent. The minified file is sent as read; otherwise each file loses Environment.NewLine
        /// sequences and tabs, and all agents but "i" also get their background images inlined.
        /// </summary>
        public static void BindCSS(string _useragent, bool minify)
        {
            List<string> _filepaths = new List<string>();
            switch (_useragent)
            {
                case "":
                    break;
                default:
                    if (!minify)
                    {
                        _filepaths.Add("~/css/web.css");
                        _filepaths.Add("~/css/ui/jquery.ui.theme-minifyforweb.css");
                        _filepaths.Add("~/css/model-box.css");
                    }
                    else
                    {
                        _filepaths.Add("~/css/allinone.css");
                    }
                    break;
            }

            StringBuilder filecontent = new StringBuilder();
            string content = "";
            Byte[] _buffer;
            Stream _outputStream;
            GZipStream myGZipStream;
            if (minify)
            {
                filecontent.Append(System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(_filepaths[0])));
            }
            else
            {
                switch (_useragent)
                {
                    case "i":
                        foreach (string file in _filepaths)
                        {
                            content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file));
                            content = content.Replace(Environment.NewLine, "").Replace("\t", "");
                            filecontent.Append(content);
                        }

                        break;
                    default:
                        foreach (string file in _filepaths)
                        {
                            content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file));
                            content = GetDataImageCss(content);
                            content = content.Replace(Environment.NewLine, "").Replace("\t", "");
                            filecontent.Append(content);
                        }
                        break;
                }
            }

            // UTF8.GetBytes emits no byte-order mark, so the compressed body starts directly with
            // the CSS text.
            _buffer = System.Text.Encoding.UTF8.GetBytes(filecontent.ToString());

            _outputStream = System.Web.HttpContext.Current.Response.OutputStream;

            //apply gzip compressed
            myGZipStream = new GZipStream(_outputStream, CompressionMode.Compress);
            myGZipStream.Write(_buffer, 0, _buffer.Length);
            myGZipStream.Close();

            // Content type and encoding headers are set after the body bytes were written, which
            // depends on the response still being buffered at this point.
            System.Web.HttpContext.Current.Response.ContentType = "text/css";
            System.Web.HttpContext.Current.Response.AppendHeader("Content-Encoding", "gzip");
            // 1 year cache policy
            DateTime oneyearexpiry = DateTime.Now.AddYears(1);
            System.Web.HttpContext.Current.Response.Cache.SetExpires(oneyearexpiry);
            System.Web.HttpContext.Current.Response.Cache.SetMaxAge(new TimeSpan(oneyearexpiry.ToFileTime()));
            System.Web.HttpContext.Current.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
            // LastUpdatedOn is parsed with the current culture; a value that does not parse throws
            // after the body has already been written.
            System.Web.HttpContext.Current.Response.Cache.SetLastModified(DateTime.Parse(_a._Config.LastUpdatedOn));
        }
        /// <summary>
        /// Admin version of BindCSS with a fixed file list and no minified option; it also strips
        /// lone "\n" characters, which Environment.NewLine on Windows ("\r\n") leaves behind. An
        /// empty _useragent sends an empty gzip body.
        /// </summary>
        public static void BindAdminCSS(string _useragent)
        {
            List<string> _filepaths = new List<string>();
            switch (_useragent)
            {
                case "":
                    break;
                default:
                    _filepaths.Add("~/css/ui/jquery-ui-1.7.1.custom.css");
                    _filepaths.Add("~/css/model-box.css");
                    _filepaths.Add("~/css/tab/tab.css");
                    _filepaths.Add("~/css/admin/common.css");
                    _filepaths.Add("~/css/admin/manage.css");
                    _filepaths.Add("~/css/tooltip/tip-yellow/tip-yellow.css");
                    _filepaths.Add("~/css/tooltip/tip-violet/tip-violet.css");
                    _filepaths.Add("~/css/tooltip/tip-darkgray/tip-darkgray.css");
                    _filepaths.Add("~/css/tooltip/tip-skyblue/tip-skyblue.css");
                    _filepaths.Add("~/css/tooltip/tip-yellowsimple/tip-yellowsimple.css");
                    _filepaths.Add("~/css/tooltip/tip-twitter/tip-twitter.css");
                    _filepaths.Add("~/css/tooltip/tip-green/tip-green.css");
                    _filepaths.Add("~/css/imgcrop/jquery.Jcrop.css");
                    _filepaths.Add("~/css/imgcrop/jquery.Jcrop.min.css");
                    _filepaths.Add("~/css/fileupload.css");
                    break;
            }
            StringBuilder filecontent = new StringBuilder();
            string content = "";
            Byte[] _buffer;
            Stream _outputStream;
            GZipStream myGZipStream;
            switch (_useragent)
            {
                case "i":
                    foreach (string file in _filepaths)
                    {
                        content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file));
                        content = content.Replace(Environment.NewLine, "").Replace("\t", "").Replace("\n", "");
                        filecontent.Append(content);
                    }

                    break;
                default:
                    foreach (string file in _filepaths)
                    {
                        content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file));
                        content = GetDataImageCss(content);
                        content = content.Replace(Environment.NewLine, "").Replace("\t", "").Replace("\n", "");
                        filecontent.Append(content);
                    }
                    break;
            }

            _buffer = System.Text.Encoding.UTF8.GetBytes(filecontent.ToString());

            _outputStream = System.Web.HttpContext.Current.Response.OutputStream;

            //apply gzip compressed
            myGZipStream = new GZipStream(_outputStream, CompressionMode.Compress);
            myGZipStream.Write(_buffer, 0, _buffer.Length);
            myGZipStream.Close();

            System.Web.HttpContext.Current.Response.ContentType = "text/css";
            System.Web.HttpContext.Current.Response.AppendHeader("Content-Encoding", "gzip");
            // 1 year cache policy
            DateTime oneyearexpiry = DateTime.Now.AddYears(1);
            System.Web.HttpContext.Current.Response.Cache.SetExpires(oneyearexpiry);
            System.Web.HttpContext.Current.Response.Cache.SetMaxAge(new TimeSpan(oneyearexpiry.ToFileTime()));
            System.Web.HttpContext.Current.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
            System.Web.HttpContext.Current.Response.Cache.SetLastModified(DateTime.Parse(_a._Config.LastUpdatedOn));
        }

        /// <summary>
        /// Joins the script files in list order with nothing between them, so file order is load
        /// order. An empty _useragent sends an empty gzip body rather than throwing, since no
        /// element is indexed here.
        /// </summary>
        public static void BindJs(string _useragent, bool minify)
        {
            List<string> _filepaths = new List<string>();
            switch (_useragent)
            {
                case "":
                    break;
                default:
                    if (!minify)
                    {
                        _filepaths.Add("~/js/jquery/jquery-1.10.2.min.js");
                        _filepaths.Add("~/js/jquery/jquery-1.7.1.js");
                        _filepaths.Add("~/js/tab/jquery.easytabs.min.js");
                        _filepaths.Add("~/Js/ui/jquery-ui-1.10.3.custom.min.js");
                        _filepaths.Add("~/js/web.js");
                        _filepaths.Add("~/Js/seeMore/seemore.min.js");
                        _filepaths.Add("~/js/slider/jshashtable-2.1_src.js");
                        _filepaths.Add("~/js/slider/jquery.numberformatter-1.2.3.js");
                        _filepaths.Add("~/js/slider/tmpl.js");
                        _filepaths.Add("~/js/slider/draggable-0.1.js");
                        _filepaths.Add("~/js/slider/jquery.slider.js");
                        _filepaths.Add("~/js/slider/jquery.dependClass-0.1.js");
                    }
                    else
                    {
                        _filepaths.Add("~/js/allinone.js");
                    }
                    break;
            }
            StringBuilder filecontent = new StringBuilder();
            string content = "";
            Byte[] _buffer;
            Stream _outputStream;
            GZipStream myGZipStream;
            foreach (string file in _filepaths)
            {
                content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file));
                filecontent.Append(content);
            }

            _buffer = System.Text.Encoding.UTF8.GetBytes(filecontent.ToString());

            _outputStream = System.Web.HttpContext.Current.Response.OutputStream;

            //apply gzip compressed
            myGZipStream = new GZipStream(_outputStream, CompressionMode.Compress);
            myGZipStream.Write(_buffer, 0, _buffer.Length);
            myGZipStream.Close();

            System.Web.HttpContext.Current.Response.ContentType = "application/javascript";
            System.Web.HttpContext.Current.Response.AppendHeader("Content-Encoding", "gzip");
            // 1 year cache policy
            DateTime oneyearexpiry = DateTime.Now.AddYears(1);
            System.Web.HttpContext.Current.Response.Cache.SetExpires(oneyearexpiry);
            System.Web.HttpContext.Current.Response.Cache.SetMaxAge(new TimeSpan(oneyearexpiry.ToFileTime()));
            System.Web.HttpContext.Current.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
            System.Web.HttpContext.Current.Response.Cache.SetLastModified(DateTime.Parse(_a._Config.LastUpdatedOn));
        }
        /// <summary>
        /// Like BindJs with a fixed admin list, except that each file is followed by a newline
        /// before the next.
        /// </summary>
        public static void BindAdminJs(string _useragent)
        {
            List<string> _filepaths = new List<string>();
            switch (_useragent)
            {
                case "":
                    break;
                default:
                    _filepaths.Add("~/js/jquery/jquery-1.10.2.min.js");
                    _filepaths.Add("~/js/jquery/jquery-1.7.1.js");
                    _filepaths.Add("~/js/dosubmit.js");
                    _filepaths.Add("~/js/list.js");
                    _filepaths.Add("~/js/modelbox/model.js");
                    _filepaths.Add("~/Js/ui/jquery-ui-1.10.3.custom.min.js");
                    _filepaths.Add("~/Js/datetime/daterangepicker.jQuery.js");
                    _filepaths.Add("~/js/tab/jquery.easytabs.min.js");
                    _filepaths.Add("~/Js/admin/common.js");
                    _filepaths.Add("~/Js/admin/manage.js");
                    _filepaths.Add("~/Js/tooltip/jquery.poshytip.js");
                    _filepaths.Add("~/js/tab/jquery.smooth_tabs.js");
                    _filepaths.Add("~/js/imgcrop/jquery.color.js");
                    _filepaths.Add("~/js/imgcrop/jquery.Jcrop.js");
                    _filepaths.Add("~/js/imgcrop/jquery.Jcrop.min.js");
                    break;
            }
            StringBuilder filecontent = new StringBuilder();
            string content = "";
            Byte[] _buffer;
            Stream _outputStream;
            GZipStream myGZipStream;
            foreach (string file in _filepaths)
            {
                content = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath(file)) + Environment.NewLine;
                filecontent.Append(content);
            }

            _buffer = System.Text.Encoding.UTF8.GetBytes(filecontent.ToString());

            _outputStream = System.Web.HttpContext.Current.Response.OutputStream;

            //apply gzip compressed
            myGZipStream = new GZipStream(_outputStream, CompressionMode.Compress);
            myGZipStream.Write(_buffer, 0, _buffer.Length);
            myGZipStream.Close();

            System.Web.HttpContext.Current.Response.ContentType = "application/javascript";
            System.Web.HttpContext.Current.Response.AppendHeader("Content-Encoding", "gzip");
            // 1 year cache policy
            DateTime oneyearexpiry = DateTime.Now.AddYears(1);
            System.Web.HttpContext.Current.Response.Cache.SetExpires(oneyearexpiry);
            System.Web.HttpContext.Current.Response.Cache.SetMaxAge(new TimeSpan(oneyearexpiry.ToFileTime()));
            System.Web.HttpContext.Current.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
            System.Web.HttpContext.Current.Response.Cache.SetLastModified(DateTime.Parse(_a._Config.LastUpdatedOn));
        }


        /// <summary>
        /// Reads the account type's module file and lets the request through when its raw URL,
        /// query string included, starts case-insensitively with the href of any module element or
        /// any links element. Example: href "/admin/orders" admits "/Admin/Orders/Edit?id=3" and
        /// also "/admin/ordersx". A missing file throws to the caller, and so does a listed element
        /// with no href attribute.
        /// </summary>
        public static void ValidRequestForUsr(string accountType)
        {
            string filecontent = System.IO.File.ReadAllText(System.Web.HttpContext.Current.Server.MapPath("/app_data/modules/" + accountType + ".xml"));
            XmlNodeList _linklist = _Xml.NodeList(filecontent, "project/modules/module");
            // This selects the links elements themselves, so the href read below is the attribute
            // on each links element, not on its children.
            XmlNodeList _innerlink = _Xml.NodeList(filecontent, "project/modules/module/links");
            string curRequest = System.Web.HttpContext.Current.Request.RawUrl;
            bool valid = false;
            foreach (XmlNode node in _linklist)
            {
                if (curRequest.ToLower().StartsWith(node.Attributes["href"].Value.ToLower()))
                {
                    valid = true;
                }
            }

            foreach (XmlNode node in _innerlink)
            {
                if (curRequest.ToLower().StartsWith(node.Attributes["href"].Value.ToLower()))
                {
                    valid = true;
                }
            }
            // A failed check sets 404 and ends the response, so the page is not sent.
            if (!valid)
            {
                System.Web.HttpContext.Current.Response.StatusCode = 404;
                System.Web.HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// Returns the text of pageupdatedate under the root items element. Empty input, text that
        /// does not parse, null, or a missing element all give an empty string, since every
        /// exception is swallowed.
        /// </summary>
        public static string XmlLastModified(string xmldata)
        {
            string lastmodified = "";
            try
            {
                if (xmldata != "")
                {
                    XDocument xmlDocument = XDocument.Parse(xmldata);
                    lastmodified = xmlDocument.Element("items").Element("pageupdatedate").Value;
                }
            }
            catch (Exception)
            {

            }
            return lastmodified;
        }
        #endregion



    }

    /// <summary>
    /// Reads named text files from fixed folders under app_data/static; every lookup goes through
    /// StaticFilePath, so a name can never reach a file outside its folder.
    /// </summary>
    public class _Static
    {
        /// <summary>
        /// Both the folder and the candidate are mapped and normalised with GetFullPath, which
        /// collapses ".." segments before the prefix test. The trailing separator keeps ".../ads"
        /// from matching ".../ads2". Example: name "../../web.config" resolves outside the folder
        /// and gives null, while "sub/x" stays inside and is allowed. The comparison ignores case.
        /// </summary>
        private static string StaticFilePath(string folder, string name, string extension)
        {
            string basePath = Path.GetFullPath(HttpContext.Current.Server.MapPath(folder));
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(HttpContext.Current.Server.MapPath(folder + name + extension));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return null;
            return fullPath;
        }
        /// <summary>
        /// Null when the name leaves the ads folder; otherwise whatever _IO.ReadFile returns for
        /// the .txt file.
        /// </summary>
        public static string GetAd(string size)
        {
            string _content = null;
            string _file = StaticFilePath("/app_data/static/ads/", size, ".txt");
            if (_file != null)
                _content = _m._IO.ReadFile(_file);
            return _content;
        }
        /// <summary>
        /// Same lookup as GetAd in the static xml folder with a .xml extension.
        /// </summary>
        public static string GetXml(string filenameonly)
        {
            string _content = null;
            string _file = StaticFilePath("/app_data/static/xml/", filenameonly, ".xml");
            if (_file != null)
                _content = _m._IO.ReadFile(_file);
            return _content;
        }
        /// <summary>
        /// Same lookup in the static html folder with a .html extension.
        /// </summary>
        public static string GetHtml(string filenameonly)
        {
            string _content = null;
            string _file = StaticFilePath("/app_data/static/html/", filenameonly, ".html");
            if (_file != null)
                _content = _m._IO.ReadFile(_file);
            return _content;
        }
        /// <summary>
        /// Same lookup in the static txt folder; the argument is used as the file name, as in
        /// GetAd.
        /// </summary>
        public static string GetTxt(string size)
        {
            string _content = null;
            string _file = StaticFilePath("/app_data/static/txt/", size, ".txt");
            if (_file != null)
                _content = _m._IO.ReadFile(_file);
            return _content;
        }
    }
}
