/*
 * Converts between bytes and strings for a project whose encoding is given as a name: a numeric
 * name (or an empty one, read as 65001) selects a .NET code page, and any other name is a TECkit
 * mapping file in the given directory. When a mapping file is used, both directions go straight to
 * the TECKit object. For code pages, each direction first tries a strict encoding. If that throws,
 * it converts the whole input again with a replacing encoding and reports an error message
 * alongside the result. Dispose releases only the TECKit object.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Synozo
{
    // This class wraps a TECKit definition in a code page if there is one
    //	otherwise it wraps a TECKit class.
    //	It also hides all of the differences between the pre-defined encodings and the TECKit encodings.
    //
    public class TECKitWrapper : IDisposable
    {
        /// <summary>
        /// Shared warning text, also returned by TECKit when its byte-to-Unicode conversion
        /// substitutes characters.
        /// </summary>
        public static string ByteToUncodeConversionError = NetLoc.Localizer.Str("Some characters in the file could not be converted. They have been replaced with question marks.");

        TECKit tecKit;
        int codePage;
        /// <summary>
        /// Two encodings for the same code page: the first throws on unmappable input, the second
        /// substitutes a replacement character, so a failed strict pass can be redone.
        /// </summary>
        Encoding encodingWithExceptions;
        Encoding encodingNoExceptions;
        string encodingName;

        public TECKitWrapper(string encodingName, string directory)
        {
            this.encodingName = encodingName;
            // The field keeps the name as passed, so EncodingName still returns "" while the local
            // name becomes 65001.
            if (encodingName == "")
                encodingName = "65001";
            // Any name that parses as an integer is taken as a code page, and TryParse stores it
            // in the codePage field.
            if (Int32.TryParse(encodingName, out codePage))
            {
                encodingNoExceptions = Encoding.GetEncoding(codePage, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);
                encodingWithExceptions = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                if (encodingNoExceptions == null || encodingWithExceptions == null)
                    throw new ApplicationException("Failed to get encoder for " + encodingName);
                return;
            }
            // A non-numeric name must be a mapping file inside directory; it is loaded as
            // bytes-in, Unicode-out (unicodeToUnicode false).
            string tecKitPath = Path.Combine(directory, encodingName);
            if (File.Exists(tecKitPath))
                tecKit = new TECKit(tecKitPath, false);
            else
                throw new ArgumentException(String.Format("File \"{0}\" not found. Cannot open project.", tecKitPath));
        }

        public string EncodingName
        {
          get
          {
            return encodingName;
          }
        }

        public string Convert(byte[] data)
        {
            // An empty array returns at once without building a decoder.
            if (data.Length <= 0)
              return String.Empty;
            string errorMessage;
            return Convert(data, out errorMessage);
        }

        public string Convert(byte[] data, out string errorMessage)
        {
          if (tecKit != null)
            return tecKit.Convert(data, out errorMessage);
          Decoder decoder;
          string result = null;
          errorMessage = null;
          // Strict decoding runs first; any exception sends the whole data through the replacing
          // decoder and sets errorMessage, so the caller still gets text plus a warning.
          try
          {
            decoder = encodingWithExceptions.GetDecoder();
            if (decoder == null)
            {
              throw new ApplicationException("Faild to get decoder with exceptions for " + EncodingName);
            }
            result = Convert(data, decoder);
          }
          catch
          {
            decoder = encodingNoExceptions.GetDecoder();
            if (decoder == null)
            {
              throw new ApplicationException("Faild to get decoder NO exceptions for " + EncodingName);
            }
            result = Convert(data, decoder);
            errorMessage = TECKitWrapper.ByteToUncodeConversionError;
          }
          return result;
        }


        static string Convert(byte[] data, Decoder decoder)
        {
            char[] chars = new char[data.Length];
            int bytesUsed, charsMade;
            bool completed;
            // flush is true, so the call treats the data as complete, and only the first charsMade
            // characters of the buffer are kept.
            decoder.Convert(data, 0, data.Length, chars, 0, chars.Length, true,
                out bytesUsed, out charsMade, out completed);
            return new string(chars).Substring(0, charsMade);
        }


        public byte[] Convert(string text)
        {
            string errorMessage;
            return Convert(text, out errorMessage);
        }

        public byte[] Convert(string text, out string errorMessage)
        {
            errorMessage = null;
            if (tecKit != null)
                return tecKit.Convert(text, out errorMessage);
            Encoder encoder;
            byte[] buffer = null;
            try
            {
                encoder = encodingWithExceptions.GetEncoder();
                buffer = Convert(text, encoder);
            }
            catch (Exception e)
            {
                // Unsupported Unicode character found, replace with a ? and replace the encoder with
                // the one that replaces unsupported characters with ?

                Match m = Regex.Match(e.Message, @"\\u[0-9A-F][0-9A-F][0-9A-F][0-9A-F]");
                if (m.Success)
                    errorMessage = NetLoc.Localizer.Str("Encoding for project does not allow saving this character") + ": " + m.Groups[0].Value;
                else
                    errorMessage = e.Message;

                // The whole text is encoded again with the replacing encoder, not just the part
                // after the failing character.
                encoder = encodingNoExceptions.GetEncoder();
                buffer = Convert(text, encoder);
            }
            return buffer;
        }

        private byte[] Convert(string text, Encoder encoder)
        {
            if (String.IsNullOrEmpty(text))
                return new byte[0];
            // Sized at four bytes per character, e.g. "abc" gets 12 bytes, then the bytesUsed
            // actually written are copied into an exact-length array.
            byte[] outBuffer = new byte[4 * text.Length];
            int bytesUsed;
            char[] inChars = text.ToCharArray();
            int charsUsed, charsMade;
            bool completed;
            encoder.Convert(inChars, 0, inChars.Length,
                outBuffer, 0, outBuffer.Length, true,
                out charsUsed, out bytesUsed, out completed);
            byte[] outBufferFit = new byte[bytesUsed];
            for (int i = 0; i < bytesUsed; i++)
                outBufferFit[i] = outBuffer[i];
            return outBufferFit;
        }

        /// <summary>
        /// Code-page encodings hold nothing to release, so only a TECKit instance is disposed.
        /// </summary>
        public void Dispose()
        {
            if (tecKit != null)
                tecKit.Dispose();
        }
    }
}
