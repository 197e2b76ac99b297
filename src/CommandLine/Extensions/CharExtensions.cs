using System;

namespace CommandLine.Extensions
{
    /// <summary>
    /// Extension methods targetting <see cref="Char"/>.
    /// </summary>
    static class CharExtensions
    {
        /// <summary>
        /// Determines if the <paramref name="c"/> is a white space character.
        /// </summary>
        /// <param name="c"><see cref="char"/> to test.</param>
        /// <returns>True if the character is white space, false otherwise.</returns>
        public static bool IsWhiteSpace(this char c)
        {
            // Line feed and carriage return are not listed here, so they count only as line
            // terminators, not as white space.
            switch (c) {
                case '\u0009':
                case '\u000B':
                case '\u000C':
                case '\u0020':
                    return true;
            }

            // Above ASCII the framework decides, so the no-break space U+00A0 counts as white
            // space; other ASCII control characters do not.
            return (c > 127) && char.IsWhiteSpace(c);
        }

        /// <summary>
        /// Determines if the input <see cref="char"/> is a line terminator.
        /// </summary>
        /// <param name="c"><see cref="char"/> to test.</param>
        /// <returns>True if the character is a line terminator, false otherwise.</returns>
        public static bool IsLineTerminator(this char c)
        {
            switch(c)
            {
                case '\u000A':
                case '\u000D':
                case '\u2028':
                case '\u2029':
                    return true;
                default:
                    return false;
            }
        }
    }
}
