/*
 * Holds every response byte in a memory buffer and does all its work in Flush, which decodes the
 * buffer as UTF-8, runs two regex passes, sends the result to the wrapped stream and empties the
 * buffer. Close calls Flush before closing the wrapped stream, so output still buffered at the end
 * is not dropped. Each flush handles only what was written since the one before. Read, Seek,
 * SetLength, Length and Position all throw NotSupportedException.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace _m
{
    public class _MinifyHTML
    {
        /// <summary>
        /// A response filter that wraps the stream it is given. The HTML written to it is held
        /// until a flush, then passed on with the whitespace between tags removed and every
        /// other run of whitespace collapsed to one space.
        /// </summary>
        public class WhitespaceFilter : Stream
        {
            private Stream _sink;
            private MemoryStream _html = new MemoryStream();

            public WhitespaceFilter(Stream sink)
            {
                _sink = sink;
            }

            public override bool CanRead
            {
                get { return false; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return true; }
            }

            public override long Length
            {
                get { throw new NotSupportedException(); }
            }

            public override long Position
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Only appends, so bytes of one UTF-8 character split over two Write calls before
                // a flush are still decoded together.
                _html.Write(buffer, offset, count);
            }

            public override void Flush()
            {
                // An empty buffer neither writes to nor flushes the sink.
                if (_html.Length == 0)
                    return;
                string html = Encoding.UTF8.GetString(_html.ToArray());
                // Gaps between tags go first; with the passes swapped, "</p>\n  <i>" would keep
                // one space. Traced: "<p>  a \n b </p>\n  <i>c</i>" becomes "<p>  a \n b
                // </p><i>c</i>" here, then "<p> a b </p><i>c</i>" on the next line.
                html = Regex.Replace(html, ">\\s+<", "><");
                html = Regex.Replace(html, "\\s+", " ");
                byte[] minified = Encoding.UTF8.GetBytes(html);
                // Emptied before sending, so a later flush does not send this text again.
                _html.SetLength(0);
                _sink.Write(minified, 0, minified.Length);
                _sink.Flush();
            }

            public override void Close()
            {
                Flush();
                _sink.Close();
                base.Close();
            }
        }
    }
}
