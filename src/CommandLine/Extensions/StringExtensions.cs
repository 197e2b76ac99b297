using System;
using System.Globalization;

namespace CommandLine.Extensions
{
    /// <summary>
    /// Extension methods targetting <see cref="String"/>.
    /// </summary>
    static class StringExtensions
    {
        /// <summary>
        /// Returns a string of spaces with length equal to the value of this one.
        /// </summary>
        /// <param name="value">Value to use to Length of the string.</param>
        /// <returns>String of spaces with length of value.</returns>
        public static string Spaces(this int value)
        {
            // Zero gives an empty string; a negative value makes the string constructor throw
            // ArgumentOutOfRangeException.
            return new string(' ', value);
        }

        /// <summary>
        /// Determines if the input string can be parsed as a numeric.
        /// </summary>
        /// <param name="value">String to test.</param>
        /// <returns>True if the string can be parsed as an number, false otherwise.</returns>
        public static bool IsNumeric(this string value)
        {
            decimal trash;
            // Parses with the current culture and the Number style, so "1,000" passes where the
            // comma is a group separator and "1e3" fails. Null returns false.
            return decimal.TryParse(value, out trash);
        }

        /// <summary>
        /// Formats and returns a string <paramref name="value"/> with <see cref="String.Format"/>
        /// using <see cref="CultureInfo.InvariantCulture"/>.
        /// </summary>
        /// <param name="value">The format string.</param>
        /// <param name="arguments">The objects to format.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatInvariant(this string value, params object[] arguments)
        {
            return string.Format(CultureInfo.InvariantCulture, value, arguments);
        }

        /// <summary>
        /// Formats and returns a string <paramref name="value"/> with <see cref="String.Format"/>
        /// using <see cref="CultureInfo.CurrentCulture"/>.
        /// </summary>
        /// <param name="value">The format string.</param>
        /// <param name="arguments">The objects to format.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatLocal(this string value, params object[] arguments)
        {
            // The result depends on the machine's culture, so 1.5 formatted as {0:N1} can give
            // "1,5". Use FormatInvariant for text that other programs parse.
            return string.Format(CultureInfo.CurrentCulture, value, arguments);
        }
    }
}
