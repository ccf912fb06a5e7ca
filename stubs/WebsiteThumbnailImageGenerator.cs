// Stand-in for the outside browser-based thumbnail library that _WebPage.GetPageImage calls.
// It is not that library: it hands the page to Debian's headless chromium (/usr/bin/chromium)
// for a screenshot at the browser size and scales the shot to the thumbnail size.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace WebsiteThumbnail
{
    public class WebsiteThumbnailImageGenerator
    {
        public static Bitmap GetWebSiteThumbnail(string url, int browserWidth, int browserHeight, int thumbnailWidth, int thumbnailHeight)
        {
            string folder = Path.Combine(Path.GetTempPath(), "thumb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string shot = Path.Combine(folder, "shot.png");
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("chromium");
                start.Arguments = "--headless --no-sandbox --disable-gpu --hide-scrollbars --no-first-run"
                    + " --disable-background-networking --disable-component-update --disable-sync"
                    + " --user-data-dir=\"" + Path.Combine(folder, "profile") + "\""
                    + " --window-size=" + browserWidth + "," + browserHeight
                    + " --screenshot=\"" + shot + "\" \"" + url.Replace("\"", "%22") + "\"";
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                using (Process chromium = Process.Start(start))
                {
                    chromium.StandardOutput.ReadToEndAsync();
                    chromium.StandardError.ReadToEnd();
                    chromium.WaitForExit();
                }
                if (!File.Exists(shot))
                    throw new InvalidOperationException("chromium made no screenshot of " + url);

                Bitmap thumbnail = new Bitmap(thumbnailWidth, thumbnailHeight);
                using (Image page = Image.FromFile(shot))
                using (Graphics g = Graphics.FromImage(thumbnail))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(page, 0, 0, thumbnailWidth, thumbnailHeight);
                }
                return thumbnail;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
