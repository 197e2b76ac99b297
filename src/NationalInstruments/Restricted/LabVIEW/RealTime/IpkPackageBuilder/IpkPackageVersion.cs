using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Contains validated input for the version field in an ipk control file. 
    /// The version format should be "X.X.X...." where X is a set of zero to nine numbers.
    /// </summary>
    public sealed class IpkPackageVersion
    {
        readonly string _versionString;
        const char Separator = '.';
        static readonly string SeparatorAsString = new string(Separator, 1);

        /// <summary>
        /// Gets the default package version.
        /// </summary>
        public static IpkPackageVersion Default
        {
            get
            {
                // Bypasses the non-empty component rule, so ToString returns an empty string.
                return new IpkPackageVersion(String.Empty);
            }
        }

        /// <summary>
        /// Creates a version from an unvalidated list of unsigned integers.
        /// </summary>
        /// <param name="components">List of unsigned integers representing the components
        /// of the version i.e. 1.2.3 is represented by [1,2,3]</param>
        /// <returns>A valid IpkPackageVersion Object</returns>
        public static IpkPackageVersion CreateFromNumbers(params uint[] components)
        {
            // The cast selects the private IEnumerable overload; without it the call would bind
            // back to this params method.
            components.VerifyArgumentIsNotNullOrEmpty("Version components can not be null or empty.");
            return CreateFromNumbers((IEnumerable<uint>)components);
        }

        /// <summary>
        /// Converts a String to a IpkPackageVersion.
        /// </summary>
        /// <param name="input">String to convert to a IpkPackageVersion.</param>
        /// <returns>An IpkPackageVersion. If input is a valid ipkPackageVersion, returns
        /// a valid IpkPackageVersion object, otherwise throws an ArgumentException. 
        /// If input is null, and argument is null return null.</returns>
        internal static IpkPackageVersion Deserialize(string input)
        {
            if (input == null)
            {
                return null;
            }

            // Each dot-separated part goes through uint.Parse, so an empty, non-numeric or
            // too-large part throws FormatException or OverflowException; "1..2" fails on the
            // empty middle part. Leading zeros are lost, so "01.2" becomes "1.2".
            return CreateFromNumbers(input.Split(Separator).Select(uint.Parse));
        }

        /// <summary>
        /// Creates a IpkPackageVersion from a given list of integers that serve as components in the version.
        /// E.g. [1, 2, 59] would be turned into the version string "1.2.59"
        /// </summary>
        /// <param name="components">List of unsigned integers to serialize into a version string</param>
        /// <returns>A non-null IpkPackageVersion Object.</returns>
        private static IpkPackageVersion CreateFromNumbers(IEnumerable<uint> components)
        {
            // Any() enumerates the first component, so for Deserialize input that part is parsed
            // here before the join parses all parts again.
            components.VerifyArgumentIsNotNullOrEmpty("Version components can not be null or empty.");
            // A single component gives no dot: [7] becomes "7".
            return new IpkPackageVersion(String.Join(SeparatorAsString, components));
        }
        
        /// <summary>
        /// Private constructor for IpkPackageVersion object. Made available through other static constructors or
        /// by calling the deserialize method.
        /// </summary>
        /// <param name="versionString">Version String to copy into the object.</param>
        private IpkPackageVersion(string versionString)
        {
            _versionString = versionString;
        }

        /// <summary>
        /// Override for ToString to return the string after having checked for and/or deserialized input.
        /// </summary>
        /// <returns>Validated string.</returns>
        public override string ToString()
        {
            return _versionString;
        }
    }
}
