using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// A class that exposes various methods to perform validation on field names and values.
    /// </summary>
    public static class IpkPackageControlFileFieldHelpers
    {
        /// <summary>
        /// Constant that returns the default maintainer.
        /// </summary>
        public static readonly MaintainerIdentifier DefaultMaintainer = MaintainerIdentifier.Create("Example Package Maintainers", "maintainers@packages.example");

        /// <summary>
        /// Constant that returns the default section.
        /// </summary>
        public static readonly string DefaultSection = "misc";

        /// <summary>
        /// Package-style values must start with a lowercase letter or digit and be at least three
        /// characters long, using only lowercase letters, digits, '.', '+' and '-'. For example,
        /// "abc" passes, while "ab" and "Abc" fail.
        /// </summary>
        private static readonly Regex _packageValidationRegex = new Regex("^[a-z0-9][a-z0-9.+-]{2,}$");
        /// <summary>
        /// A field name is printable ASCII with no space and no colon, because the colon separates
        /// the name from the value in each control line. The first character is also not '#' or
        /// '-'.
        /// </summary>
        private static readonly Regex _fieldNameRegex = new Regex(@"^[\x21\x22\x24-\x2C\x2E-\x39\x3B-\x7E][\x21-\x39\x3B-\x7E]*$");

        /// <summary>
        /// Validates a package name value.
        /// </summary>
        /// <param name="packageName">Package name value.</param>
        public static string ValidatePackageName(string packageName)
        {
            ValidateValueNotNull(packageName);

            return ValidateAsPackageNameCore(packageName, IpkPackageControlFileFieldNames.Package);
        }

        /// <summary>
        /// Validates a list of package name values.
        /// </summary>
        public static IReadOnlyList<string> ValidatePackageNames(IEnumerable<string> packageNames)
        {
            ValidateValueNotNull(packageNames);

            // This validates eagerly through ToList, so an invalid or null name throws here rather
            // than later when the result is enumerated.
            return packageNames.Select(ValidatePackageName).ToList();
        }

        /// <summary>
        /// Validates a string value.
        /// </summary>
        public static string StrictValidateStringValue(string value, string fieldName)
        {
            ValidateValueNotNull(value);

            return ValidateAsPackageNameCore(value, fieldName);
        }

        /// <summary>
        /// Validates a field name.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        public static string ValidateFieldName(string fieldName)
        {
            ValidateValueNotNull(fieldName);

            return ValidateAsFieldNameCore(fieldName);
        }

        /// <summary>
        /// Validates a list of string values.
        /// </summary>        
        public static IReadOnlyList<string> StrictValidateStringValues(IEnumerable<string> values, string fieldName)
        {
            ValidateValueNotNull(values);

            // ToList forces each value to be checked now, so the first bad value throws before any
            // result is returned.
            return values.Select(value => StrictValidateStringValue(value, fieldName)).ToList();
        }

        /// <summary>
        /// Validates a dictionary of field names and values.
        /// </summary>
        /// <param name="dict">Dictionary of field names and values.</param>
        public static Dictionary<string, string> ValidateFieldNames(IReadOnlyDictionary<string, string> dict)
        {
            ValidateValueNotNull(dict);

            // Only keys are checked and values pass through as they are. Duplicate keys cannot
            // occur because the input is already a dictionary.
            return dict.ToDictionary(pair => ValidateFieldName(pair.Key), pair => pair.Value);
        }

        /// <summary>
        /// Validates a source value.
        /// </summary>
        /// <param name="sourceValue">Source value.</param>
        public static string ValidateSource(string sourceValue)
        {
            ValidateValueNotNull(sourceValue);

            // A source value is accepted if it is either a package-style name or an absolute
            // well-formed URI. It only has to satisfy one of the two.
            bool matchesPackageRegex = _packageValidationRegex.IsMatch(sourceValue);
            bool matchesUriRegex = IsValidUri(sourceValue);

            if (!matchesPackageRegex && !matchesUriRegex)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, "Invalid source string {0}", sourceValue));
            }

            return sourceValue;
        }

        /// <summary>
        /// Validates a homepage value.
        /// </summary>
        /// <param name="homepage">Homepage value.</param>
        public static string ValidateHomepage(string homepage)
        {
            ValidateValueNotNull(homepage);

            bool matchesUriRegex = IsValidUri(homepage);

            // An empty homepage is allowed and means no homepage. Any non-empty value must be an
            // absolute well-formed URI.
            if (homepage.Length > 0 && !matchesUriRegex)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, "Invalid homepage {0}", homepage));
            }

            return homepage;
        }

        /// <summary>
        /// Validates a value against null.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <exception cref="ArgumentNullException">Thrown if the given value is null.</exception> 
        public static T ValidateValueNotNull<T>(T value) where T: class
        {
            Verifier.VerifyArgumentIsNotNull(value, "value");

            return value;
        }

        /// <summary>
        /// Validates a package priority.
        /// </summary>
        /// <param name="value">Package priority.</param>
        public static IpkPackagePriority ValidatePriorityValue(IpkPackagePriority value)
        {
            // Every enum value is returned unchanged, including values outside the defined
            // members.
            return value;
        }

        /// <summary>
        /// Returns whether or not a given URI is valid.
        /// </summary>
        /// <param name="sourceString">URI.</param>
        private static bool IsValidUri(string sourceString)
        {
            // Relative URIs are rejected because only UriKind.Absolute is accepted.
            return Uri.IsWellFormedUriString(sourceString, UriKind.Absolute);
        }

        /// <summary>
        /// Validates a package name.
        /// </summary>
        /// <param name="packageName">Package name.</param>
        /// <param name="field">Field.</param>
        /// <exception cref="ArgumentException">
        /// Thrown if the package name is invalid.
        /// </exception>
        private static string ValidateAsPackageNameCore(string packageName, string field)
        {
            if (!_packageValidationRegex.IsMatch(packageName))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, "Invalid value for {0} {1}", field, packageName));
            }

            return packageName;
        }

        /// <summary>
        /// Validates a field name.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        private static string ValidateAsFieldNameCore(string fieldName)
        {
            if (!_fieldNameRegex.IsMatch(fieldName))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, "Invalid field name {0}", fieldName));
            }

            return fieldName;
        }
    }
}
