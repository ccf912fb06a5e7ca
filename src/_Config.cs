using System.Configuration;

namespace _a
{
    /// <summary>
    /// The site's settings, read from the appSettings of web.config (or app.config). A missing
    /// key reads null.
    /// </summary>
    public class _Config
    {
        public static string EmailAddressForCopyMail
        {
            get { return ConfigurationManager.AppSettings["EmailAddressForCopyMail"]; }
        }

        public static string AppVersion
        {
            get { return ConfigurationManager.AppSettings["AppVersion"]; }
        }

        public static string LastUpdatedOn
        {
            get { return ConfigurationManager.AppSettings["LastUpdatedOn"]; }
        }
    }
}
