/*
 * Reads a text file line by line as UTF-8 while tracking the byte offset of the next unread line.
 * A caller can read Position and later set it to return to that line, because the underlying
 * stream is reseeked and StreamReader's buffer is discarded.
 */
using System.IO;

namespace Utilities
{
    public class PositionableStreamReader
    {
        private StreamReader streamReader;
        private long myStreamPosition;
        private bool hasBOM;
        private System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();

        public PositionableStreamReader(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            // Detects a UTF-8 byte order mark (EF BB BF) so that the tracked position starts after
            // it, at 3, matching where the first text byte actually sits.
            if (fs.ReadByte() == 0xEF && fs.ReadByte() == 0xBB && fs.ReadByte() == 0xBF)
            {
                hasBOM = true;
            }
            fs.Close();

            if (hasBOM)
            {
                myStreamPosition = 3;
            }
            this.streamReader = new StreamReader(path, System.Text.Encoding.UTF8);
        }

        public string ReadLine()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int terminatorBytes = 0;
            int c;
            // "\n", "\r" and "\r\n" each end a line, and terminatorBytes records how many bytes
            // that terminator used.
            while ((c = streamReader.Read()) != -1)
            {
                if (c == '\n')
                {
                    terminatorBytes = 1;
                    break;
                }
                if (c == '\r')
                {
                    terminatorBytes = 1;
                    if (streamReader.Peek() == '\n')
                    {
                        streamReader.Read();
                        terminatorBytes = 2;
                    }
                    break;
                }
                sb.Append((char)c);
            }
            // Null is returned only at end of file with no characters collected, so a last line
            // without a terminator is still returned, with 0 terminator bytes.
            string retVal = (c == -1 && sb.Length == 0) ? null : sb.ToString();

            if (retVal != null)
            {
                // Advances by the line's bytes plus the terminator actually read (0, 1 or 2 bytes).
                myStreamPosition += ue.GetByteCount(retVal) + terminatorBytes;
            }
            return retVal;
        }

        public long Position
        {
            get
            {
                return myStreamPosition;
            }
            set
            {
                myStreamPosition = value;
                // A value read earlier from Position lands on a line start.
                streamReader.BaseStream.Position = value;
                streamReader.DiscardBufferedData();
            }
        }

        public void Close()
        {
            streamReader.Close();
        }
    }
}
