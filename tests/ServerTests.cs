/*
 * Tests the _WebPage network helpers against real local servers. An HttpListener on a free
 * loopback port serves text or a PNG, and a Python aiosmtpd process on localhost port 25 stores
 * delivered mail as Maildir files that the test reads back. Each test starts its server, calls the
 * helpers, then shuts the server down; FetchUrlAsText also calls once more after shutdown.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using _m;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// Binding port 0 makes the OS pick an unused port, which is then released for the HttpListener
    /// to take.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Serves one answer for each request on a loopback address until the listener is closed.
    /// </summary>
    private static HttpListener Serve(out string address, byte[] png)
    {
        address = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(address);
        listener.Start();
        // The loop ends when GetContext throws after the tests' using blocks close the listener.
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // The text contains an é, so a fetch that decodes with an encoding other than
                // UTF-8 fails the comparison.
                byte[] body = context.Request.Url.AbsolutePath == "/img.png" ? png : Encoding.UTF8.GetBytes("héllo <b>text</b>");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        return listener;
    }

    [Fact]
    public void FetchUrlAsText()
    {
        string address;
        using (HttpListener listener = Serve(out address, null))
        {
            Assert.Equal("héllo <b>text</b>", _WebPage.GetData(address + "page.txt"));
        }
        // Once the listener is gone, GetData should return "error:..." rather than throw.
        Assert.StartsWith("error:", _WebPage.GetData(address + "page.txt"));
    }

    [Fact]
    public void ImagesAsDataUris()
    {
        MemoryStream made = new MemoryStream();
        new Bitmap(3, 2).Save(made, ImageFormat.Png);
        string address;
        using (HttpListener listener = Serve(out address, made.ToArray()))
        {
            string uri = _WebPage.GetDataImageUrl(_WebPage.DownloadImageFromUrl(address + "img.png"));
            Assert.StartsWith("data:image/png;base64,", uri);
            // Substring(22) skips the 22-character prefix data:image/png;base64, and decoding the
            // rest must give back the 3 by 2 image.
            Image back = Image.FromStream(new MemoryStream(Convert.FromBase64String(uri.Substring(22))));
            Assert.Equal(new Size(3, 2), back.Size);
            Assert.Null(_WebPage.DownloadImageFromUrl(address + "page.txt"));
        }

        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(file, made.ToArray());
        // With true, the argument is read as a local file path, and the URI must hold its exact
        // bytes in base64.
        Assert.Equal("data:image/png;base64," + Convert.ToBase64String(made.ToArray()), _WebPage.GetDataImageUrl(file, true));
        File.Delete(file);
    }

    [Fact]
    public void SendMailThroughLocalSmtpServer()
    {
        string maildir = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
        string attachment = Path.Combine(Path.GetTempPath(), "report.txt");
        File.WriteAllText(attachment, "attached");
        Process smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "-m aiosmtpd -n -l localhost:25 -c aiosmtpd.handlers.Mailbox " + maildir) { UseShellExecute = false });
        try
        {
            // Waits up to about ten seconds, 100 tries at 100 ms each, for the server to accept
            // connections.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("localhost", 25).Close(); break; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }

            // The recipients are split on semicolons and the trailing empty entry is dropped; the
            // empty attachment path is skipped, and on success the last argument comes back as
            // given.
            Assert.Equal("sent", _WebPage.SendMailAttachMent("a@x.test;b@x.test;", "from@x.test", "Report",
                "<p>See <b>this</b></p>", new[] { attachment, "" }, "sent"));
            // FileShare.None throws if sending left the attachment file open.
            File.Open(attachment, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            Assert.Equal("ok", _WebPage.SendMessage("c@x.test", "from@x.test", "Hello", "<p>hi</p>", "ok"));
            // A bad sender gives "failed:..." and sends nothing, which is why only two mails are
            // expected.
            Assert.StartsWith("failed:", _WebPage.SendMessage("c@x.test", "not an address", "Hello", "<p>hi</p>", "ok"));

            string[] mails = Directory.GetFiles(Path.Combine(maildir, "new")).Select(File.ReadAllText).ToArray();
            Assert.Equal(2, mails.Length);
            string report = mails.Single(m => m.Contains("Subject: Report"));
            Assert.Contains("To: a@x.test, b@x.test\n", report);
            // Each mail also goes to a copy address that appears among the envelope recipients but
            // not in To.
            Assert.Contains("X-RcptTo: a@x.test, b@x.test, copy@x.test\n", report);
            Assert.Contains("content-type: text/html; charset=us-ascii\ncontent-transfer-encoding: 7bit\n\n<p>See <b>this</b></p>", report);
            Assert.Contains("filename=report.txt\n\n" + Convert.ToBase64String(Encoding.ASCII.GetBytes("attached")), report);
            Assert.Contains("X-RcptTo: c@x.test, copy@x.test", mails.Single(m => m.Contains("Subject: Hello")));
        }
        finally
        {
            smtp.Kill();
            smtp.WaitForExit();
            Directory.Delete(maildir, true);
            File.Delete(attachment);
        }
    }
}
