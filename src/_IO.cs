using System.IO;

namespace _m
{
    public class _IO
    {
        /// <summary>
        /// Returns the whole text of the file at the given disk path.
        /// </summary>
        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
