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
            // StreamReader skips a UTF-8 BOM, so the count starts at 3 to keep Position a byte
            // offset into the file.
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
            string retVal = streamReader.ReadLine();

            if (retVal != null)
            {
                // Assumes every line ended with Environment.NewLine, so "abc" advances 3 + 2 = 5
                // bytes.
                myStreamPosition += ue.GetByteCount(retVal + System.Environment.NewLine);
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
                // The value must be the byte offset of a line start. Discarding the buffer makes
                // the next ReadLine begin there.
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
