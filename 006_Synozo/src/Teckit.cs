/*
 * Binds the native TECkit compiler and converter DLLs and holds a forward and a reverse converter
 * built from one mapping file. At load, a file starting with one of two four-byte signatures is
 * used as an already-compiled table; any other file is compiled first. The forward converter turns
 * bytes (or UTF-8) into UTF-16LE, and the reverse converter does the opposite. Every conversion
 * resets its converter and writes into the same buffer field, doubling the buffer and retrying
 * when the native status says it was full. Warning flags become an error message, other nonzero
 * statuses throw, and an OutOfMemoryException reloads both converters and retries once.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Synozo
{
    // Wrapper around TECkit
    //
    public class TECKit
    {
        #region DLL bindings

        /// <summary>
        /// Compiles mapping source into a table in native memory, returning its address and length;
        /// ConstructByCompilingTable frees it with TECkit_DisposeCompiled.
        /// </summary>
        [DllImport("TECkit_Compiler_x86.dll", EntryPoint = "TECkit_Compile")]
        public static extern int TECkit_Compile(byte[] data, int len, byte doCompression, Delegate errFunc, byte[] userData, out int outTableAddress, out int outLength);

        [DllImport("TECkit_Compiler_x86.dll", EntryPoint = "TECkit_DisposeCompiled")]
        public static extern int TECkit_DisposeCompiled(int tableAddress);

        /// <summary>
        /// This overload passes the table as managed bytes (the precompiled-file path); the next
        /// one binds the same entry point to the native address returned by TECkit_Compile.
        /// </summary>
        [DllImport("TECkit_x86.dll", EntryPoint = "TECkit_CreateConverter")]
        public static extern int TECkit_CreateConverter(byte[] mapping, int mappingSize, byte mapForward,
            TECKit_EncodingForm sourceForm, TECKit_EncodingForm targetForm, out int converter);

        [DllImport("TECkit_x86.dll", EntryPoint = "TECkit_CreateConverter")]
        public static extern int TECkit_CreateConverter(int tableAddress, int tableSize, byte mapForward,
            TECKit_EncodingForm sourceForm, TECKit_EncodingForm targetForm, out int converter);

        [DllImport("TECkit_x86.dll", EntryPoint = "TECkit_DisposeConverter")]
        public static extern int TECkit_DisposeConverter(int converterAddress);

        [DllImport("TECkit_x86.dll", EntryPoint = "TECkit_ResetConverter")]
        public static extern int TECkit_ResetConverter(int converterAddress);

        /// <summary>
        /// The returned status holds a basic result code in the low byte and warning flags in the
        /// next byte, which ConvertInternal tests separately.
        /// </summary>
        [DllImport("TECkit_x86.dll", EntryPoint = "TECkit_ConvertBuffer")]
        public static extern int TECkit_ConvertBuffer(int converter, byte[] inBuffer, int inLength, out int inUsed, byte[] outBuffer, int outLength, out int outUsed, byte inputIsComplete);

        #endregion

        string fileName;
        /// <summary>
        /// Native converter handles; 0 means none is loaded, which UnloadConverters relies on to
        /// avoid disposing twice.
        /// </summary>
        int converterAddress = 0;
        int reverseConverterAddress = 0;

        readonly string msgInvalidTeckitTable = NetLoc.Localizer.Str("{0}: Invalid TECkit table ({1})");
        readonly string msgTeckitConversionFailed = NetLoc.Localizer.Str("{0}: TECkit conversion failed ({1})");

        // TECkit defines several status codes as flag bits, so we need to follow.

        const int kUseReplacementCharWithWarning = 0x01;
        const int kInputIsComplete = 0x100;

        /// <summary>
        /// The warning mask is 0xFF00 and the replacement flag is 0x01 &lt;&lt; 8 = 0x100, so a
        /// status of 0x100 means success with substituted characters.
        /// </summary>
        const int kStatusMask_Warning = (0xFF << 8);
        const int kStatus_UsedReplacement = (kUseReplacementCharWithWarning << 8);
        /// <summary>
        /// Compared against the low byte only, so a status of 0x101 still counts as a full buffer.
        /// </summary>
        const int kStatus_OutputBufferFull = 0x01;

        const int kStatusMask_Basic = 0xFF;


        TECKit_EncodingForm inForm;
        TECKit_EncodingForm outForm;


        /// <summary>
        /// Input is UTF-8 when unicodeToUnicode is true and raw bytes otherwise; output is UTF-16LE
        /// in both cases, and the reverse converter swaps the two forms.
        /// </summary>
        public TECKit(string fileName, bool unicodeToUnicode)
        {
            this.fileName = fileName;
            if (unicodeToUnicode)
            {
                inForm = TECKit_EncodingForm.UTF8;
                outForm = TECKit_EncodingForm.UTF16LE;
            }
            else
            {
                inForm = TECKit_EncodingForm.Bytes;
                outForm = TECKit_EncodingForm.UTF16LE;
            }
            LoadConverters();
        }

        byte[] buffer;
        Encoding utf16Encoding;

        void LoadConverters()
        {
            // Starts at 64 KB (0x10000); the conversion methods replace it with a larger array
            // when needed, and nothing here shrinks it again.
            buffer = new byte[0x10000];	//// this gets copied over at the end of the conversion after it is converted.
            byte[] source = System.IO.File.ReadAllBytes(fileName);
            utf16Encoding = Encoding.GetEncoding("utf-16");
            // A file shorter than four bytes cannot carry either signature, so it goes to the
            // compile path.
            if (source.Length >= 4)
            {
                if ((source[0] == 0x71 && source[1] == 0x4D && source[2] == 0x61 && source[3] == 0x70) ||
                    (source[0] == 0x7A && source[1] == 0x51 && source[2] == 0x6D && source[3] == 0x70))
                    ConstructFromCompiledTable(source);
                else
                    ConstructByCompilingTable(source);
            }
            else
                ConstructByCompilingTable(source);

        }

        /// <summary>
        /// Used after an OutOfMemoryException to free both native converters and rebuild them from
        /// the file on disk.
        /// </summary>
        void ReloadTable()
        {
            UnloadConverters();
            LoadConverters();
        }

        void ConstructFromCompiledTable(byte[] table)
        {
            converterAddress = 0;
            reverseConverterAddress = 0;
            // mapForward is 1 for the forward converter and 0 for the reverse one, which is built
            // with source and target forms swapped; the letter prefixes (a) to (e) show which step
            // failed.
            int code = TECkit_CreateConverter(table, table.Length, 1, inForm, outForm, out converterAddress);
            if (code != 0)
                throw new Exception(string.Format("(a) " + msgInvalidTeckitTable, fileName, code.ToString()));
            code = TECkit_CreateConverter(table, table.Length, 0, outForm, inForm, out reverseConverterAddress);
            if (code != 0)
                throw new Exception(string.Format("(b) " + msgInvalidTeckitTable, fileName, code.ToString()));
        }

        void ConstructByCompilingTable(byte[] source)
        {
            converterAddress = 0;
            reverseConverterAddress = 0;
            int tableAddress, tableLength;
            int code = -1;

            try
            {
                // Compression is requested (1), and no error callback or user data is passed.
                code = TECkit_Compile(source, source.Length, 1, null, null, out tableAddress, out tableLength);
            }
            catch (BadImageFormatException)
            {
                throw;
            }

            if (code != 0)
                throw new Exception(string.Format("(c) " + msgInvalidTeckitTable, fileName, code.ToString()));
            try
            {
                code = TECkit_CreateConverter(tableAddress, tableLength, 1, inForm, outForm, out converterAddress);
                if (code != 0)
                    throw new Exception(string.Format("(d) " + msgInvalidTeckitTable, fileName, code.ToString()));
                code = TECkit_CreateConverter(tableAddress, tableLength, 0, outForm, inForm, out reverseConverterAddress);
                if (code != 0)
                    throw new Exception(string.Format("(e) " + msgInvalidTeckitTable, fileName, code.ToString()));
            }
            finally
            {
                // The compiled table is freed in every case, including when converter creation
                // throws.
                TECkit_DisposeCompiled(tableAddress);
            }
        }


        /// <summary>
        /// Releases the native converters if Dispose was never called; because UnloadConverters
        /// zeroes the handles, running after Dispose does nothing more.
        /// </summary>
        ~TECKit()
        {
            UnloadConverters();
        }

        void UnloadConverters()
        {
            if (converterAddress != 0)
            {
                TECkit_DisposeConverter(converterAddress);
                converterAddress = 0;
            }
            if (reverseConverterAddress != 0)
            {
                TECkit_DisposeConverter(reverseConverterAddress);
                reverseConverterAddress = 0;
            }
        }


        public string Convert(byte[] inBuffer)
        {
            string s;
            return Convert(inBuffer, out s);
        }

        /// <summary>
        /// On OutOfMemoryException both converters are rebuilt and the conversion runs once more; a
        /// second failure propagates to the caller.
        /// </summary>
        public string Convert(byte[] inBuffer, out string errorMessage)
        {
            try
            {
                return ConvertInternal(inBuffer, out errorMessage);
            }
            catch (OutOfMemoryException)
            {
                ReloadTable();
                return ConvertInternal(inBuffer, out errorMessage);
            }
        }

        string ConvertInternal(byte[] inBuffer, out string errorMessage)
        {
            // Allows four bytes of output per input byte plus 512, e.g. 100 bytes needs 912, well
            // under the initial 65536, so the buffer is kept.
            int outLength = inBuffer.Length * 4 + 512;
            if (outLength > buffer.Length)
                buffer = new byte[outLength];
            errorMessage = null;

            // Resetting clears any state left from an earlier call, so each call converts its
            // input independently; 0x001 marks the input as complete.
            TECkit_ResetConverter(converterAddress);
            int inUsed, outUsed;
            int status = TECkit_ConvertBuffer(converterAddress, inBuffer, inBuffer.Length, out inUsed,
                buffer, buffer.Length, out outUsed, 0x001);
            // On a full buffer the size doubles and the whole conversion restarts through Convert,
            // repeating until the output fits.
            if ((status & kStatusMask_Basic) == kStatus_OutputBufferFull)
            {
                buffer = new byte[buffer.Length * 2];
                return Convert(inBuffer, out errorMessage); // re-try the conversion
            }
            if ((status & kStatusMask_Warning) == kStatus_UsedReplacement)
                errorMessage = TECKitWrapper.ByteToUncodeConversionError;
            // With the warning bits stripped, any remaining nonzero value is a real failure, e.g.
            // 0x100 becomes 0 and passes.
            status = status & ~kStatusMask_Warning;
            if (status != 0)
                throw new Exception(string.Format(msgTeckitConversionFailed, fileName, status.ToString()));
            string result = Utf16BytesToString(buffer, outUsed);
            // A U+FFFD in the decoded text is also reported, even when no replacement flag was
            // set.
            if (result.IndexOf('\xFFFD') != -1)
                errorMessage = TECKitWrapper.ByteToUncodeConversionError;
            return result;
        }


        string Utf16BytesToString(byte[] data, int length)
        {
            Decoder dec = utf16Encoding.GetDecoder();
            // Two bytes per character, e.g. 6 output bytes give 3 chars; the string is built from
            // the whole array.
            char[] decoded = new char[length / 2 ];
            int bytesUsed, charsMade;
            bool completed;
            dec.Convert(data, 0, length, decoded, 0, decoded.Length, true, out bytesUsed, out charsMade, out completed);
            return new string(decoded);
        }

        public byte[] Convert(string text)
        {
            string s;
            return Convert(text, out s);
        }

        public byte[] Convert(string text, out string errorMessage)
        {
            try
            {
                return ConvertInternal(text, out errorMessage);
            }
            catch (OutOfMemoryException)
            {
                ReloadTable();
                return ConvertInternal(text, out errorMessage);
            }
        }

        public byte[] ConvertInternal(string text, out string errorMessage)
        {
            errorMessage = null;
            // Allows eight bytes per character plus 512, e.g. 10000 characters needs 80512, more
            // than 65536, so a new buffer is allocated.
            int outLength = text.Length * 8 + 512;
            if (outLength > buffer.Length)
                buffer = new byte[outLength];	//	this buffer will be copied over but it will be replaced if necessary in the recusive call
            // The reverse converter's source form is UTF16LE, so the text is first turned into
            // UTF-16 bytes.
            byte[] inBuffer = StringToUtf16Bytes(text);
            TECkit_ResetConverter(reverseConverterAddress);

            int inUsed, outUsed;
            int status = TECkit_ConvertBuffer(reverseConverterAddress, inBuffer, inBuffer.Length, out inUsed,
                buffer, buffer.Length, out outUsed, 0x001);

            if ((status & kStatusMask_Basic) == kStatus_OutputBufferFull)
            {
                buffer = new byte[buffer.Length * 2];
                return Convert(text, out errorMessage); // re-try the conversion
            }
            if ((status & kStatusMask_Warning) == kStatus_UsedReplacement)
                errorMessage = NetLoc.Localizer.Str("Some characters in the edited text could not be converted. They have been replaced with question marks.");
            status = status & ~kStatusMask_Warning;
            if (status != 0)
                throw new Exception(string.Format(msgTeckitConversionFailed, fileName, status.ToString()));
            // Only the outUsed bytes are copied out, because the buffer is reused by later calls.
            byte[] outBuf = new byte[outUsed];
            for (int i = 0; i < outUsed; i++)
                outBuf[i] = buffer[i];
            return outBuf;
        }


        byte[] StringToUtf16Bytes(string text)
        {
            char[] chars = text.ToCharArray();
            Encoder enc = utf16Encoding.GetEncoder();
            // Two bytes per UTF-16 char; a surrogate pair is two chars, so it gets four bytes.
            byte[] b = new byte[chars.Length * 2];
            int bytesUsed, charsMade;
            bool completed;
            enc.Convert(chars, 0, chars.Length, b, 0, b.Length, true, out bytesUsed, out charsMade, out completed);
            return b;
        }


        /// <summary>
        /// Releases both native converters now instead of waiting for the finalizer.
        /// </summary>
        public void Dispose()
        {
            UnloadConverters();
        }
    }
}
