using System;
using System.Globalization;
using NationalInstruments;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Extesnions for IpkPackagePriority.
    /// </summary>
    public static class IpkPackagePriorityExtensions
    {
        /// <summary>
        /// Converts the value to a human readable lower case string that meets required capitalization for ipk.
        /// </summary>
        /// <param name="priority">Value to convert.</param>
        /// <returns>The human readable priority.</returns>
        public static string ToPriorityString(this IpkPackagePriority priority)
        {
            // Uses the enum member name, lower-cased with the invariant culture so the result does
            // not depend on the machine's locale.
            return priority.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Converts a String to a IpkPackagePriority.
        /// </summary>
        /// <param name="input">String to convert to a IpkPackagePriority.</param>
        /// <returns>A Non null IpkPackagePriority.  If input is a valid ipkPackagePriority return a valid enumerated value,
        /// otherwise throws an ArgumentException.</returns>
        internal static IpkPackagePriority DeserializePriority(this string input)
        {
            // Null is rejected here. An empty string fails TryParse and reaches the
            // ArgumentException below.
            input.VerifyArgumentIsNotNull(nameof(input));

            IpkPackagePriority validatedPriority;
            // Matching ignores case, and Enum.TryParse also accepts numeric text and surrounding
            // whitespace.
            if (Enum.TryParse(input, true, out validatedPriority))
            {
                return validatedPriority;
            }

            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Could not parse {0} as priority", input));
        }
    }
}
