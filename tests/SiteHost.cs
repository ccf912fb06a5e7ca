/*
 * Builds a temporary site folder, starts ASP.NET over it in a separate application domain, and
 * hands the tests a proxy to the SiteHost living there. Run executes a job under a hand-built
 * HttpContext, and Page sends a request through HttpRuntime. Both collect status, headers and body
 * through the overrides in Request, and the results cross back to the test domain in a
 * serializable Reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;

/// <summary>
/// What one request inside the test site gave: the job's own result, then the response.
/// </summary>
[Serializable]
public class Reply
{
    public string Result;
    public int Status;
    public string ContentType;
    public Dictionary<string, string> Headers = new Dictionary<string, string>();
    public byte[] Body;

    public string Text
    {
        get { return System.Text.Encoding.UTF8.GetString(Body); }
    }
}

/// <summary>
/// Hosts ASP.NET in-process over a site folder that the tests make, so that Server.MapPath,
/// web.config and the browser capabilities are the real ones. A job runs as one request.
/// </summary>
public class SiteHost : MarshalByRefObject
{
    public static string MakeSite()
    {
        string site = Path.Combine(Path.GetTempPath(), "m-site-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(site, "bin"));
        // CreateApplicationHost loads SiteHost in the new domain from the site's bin folder, so
        // this assembly and the one holding _WebPage are copied there first.
        foreach (string dll in new[] { typeof(SiteHost).Assembly.Location, typeof(_m._WebPage).Assembly.Location })
            File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
        File.WriteAllText(Path.Combine(site, "web.config"),
            "<configuration><appSettings><add key=\"AppVersion\" value=\"7\"/>"
            + "<add key=\"LastUpdatedOn\" value=\"2026-01-02\"/></appSettings></configuration>");
        return site;
    }

    public static SiteHost Start(string site)
    {
        return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
    }

    public static void WriteFile(string site, string path, string text)
    {
        // Strips a leading ~ and / so tests can pass app-relative paths such as ~/css/web.css.
        string file = Path.Combine(site, path.TrimStart('~', '/'));
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    public override object InitializeLifetimeService()
    {
        // A null lease keeps the fixture's remoting proxy alive for the whole run.
        return null;
    }

    public Reply Run(string page, string userAgent, Func<string> job)
    {
        Request request = new Request(page, "", userAgent);
        HttpContext context = new HttpContext(request);
        // Static helpers reach Request and Response through HttpContext.Current, so it is set for
        // the job and cleared afterwards.
        HttpContext.Current = context;
        Reply reply = new Reply();
        try
        {
            reply.Result = job();
        }
        catch (Exception e)
        {
            reply.Result = "threw:" + e.GetType().Name;
        }
        // Status and content type are read before Flush; Flush then sends the headers and body
        // through the Request overrides, which fill Headers and Body.
        reply.Status = context.Response.StatusCode;
        reply.ContentType = context.Response.ContentType;
        context.Response.Flush();
        context.Response.Close();
        HttpContext.Current = null;
        reply.Headers = request.Headers;
        reply.Body = request.Body.ToArray();
        return reply;
    }

    /// <summary>
    /// Runs a page of the site through the whole ASP.NET pipeline, as a server does.
    /// </summary>
    public Reply Page(string page, string query)
    {
        Request request = new Request(page, query, null);
        HttpRuntime.ProcessRequest(request);
        // The request can finish on another thread. EndOfRequest sets Done, and only after that
        // are status, headers and body complete.
        request.Done.WaitOne();
        return new Reply { Status = request.Status, Headers = request.Headers, Body = request.Body.ToArray() };
    }

    private class Request : SimpleWorkerRequest
    {
        private string _userAgent;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public MemoryStream Body = new MemoryStream();
        public int Status;
        public System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// The base writer is TextWriter.Null because the overrides below capture the output.
        /// </summary>
        public Request(string page, string query, string userAgent)
            : base(page, query, TextWriter.Null)
        {
            _userAgent = userAgent;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Status = statusCode;
        }

        public override void EndOfRequest()
        {
            Done.Set();
        }

        public override string GetKnownRequestHeader(int index)
        {
            // Supplies the chosen agent in place of the base value; Page passes null.
            return index == HeaderUserAgent ? _userAgent : base.GetKnownRequestHeader(index);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Headers are keyed by name, so a header sent twice keeps its last value.
            Headers[GetKnownResponseHeaderName(index)] = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Headers[name] = value;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Body.Write(data, 0, length);
        }
    }
}
