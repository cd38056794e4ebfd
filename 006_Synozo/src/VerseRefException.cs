/*
 * Application exception for verse reference errors; neither constructor sets the public
 * InvalidVerseRef string field.
 */
using System;

namespace Synozo
{
    public class VerseRefException : System.ApplicationException
    {
        public string InvalidVerseRef;

        public VerseRefException(string message)
            : base(message)
        {
        }

        public VerseRefException()
        {
        }
    }
}
