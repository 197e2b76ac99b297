/*
 * Turns a package description into control-file text, one "Name: value" line per field, each
 * ending in "\n". Lines for the ordered field table come first, then one line for each extra
 * attribute. Empty table values are skipped for optional fields and rejected for mandatory ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    internal static class IpkPackageControlFileGenerator
    {
        public static readonly string TargetNewLine = "\n";
        public static readonly string FieldFormatSpecifier = "{0}: {1}";

        public static string GenerateControlFile(IIpkPackageControlFileDescription fileDescription)
        {
            var builder = new StringBuilder();

            // Table fields always come before attributes, so attributes cannot change the position
            // of the standard fields.
            foreach (var field in IpkPackageControlFileFieldInfo.OrderedFields)
            {
                WriteField(builder, fileDescription, field);
            }

            // Attribute values skip the empty and mandatory checks, and a null value is written as
            // an empty value.
            foreach (var attribute in fileDescription.Attributes)
            {
                WriteField(builder, attribute.Key, attribute.Value);
            }

            return builder.ToString();
        }

        private static void WriteField(StringBuilder builder, IIpkPackageControlFileDescription package, IpkPackageControlFileField field)
        {
            string value = field.GetValue(package);
            Verifier.VerifyValueIsNotNull(value, "value");

            // For example, an Essential value of false yields "", so no line is written, while an
            // empty Package value throws.
            if (value.Length > 0)
            {
                WriteField(builder, field.Name, value);
            }
            else if (field.IsMandatory)
            {
                ThrowForMissingRequiredField(field.Name);
            }
        }

        private static void WriteField(StringBuilder builder, string name, string value)
        {
            builder.AppendFormat(CultureInfo.InvariantCulture, FieldFormatSpecifier, name, value.ToLinuxAdjustedString());
            AppendLinuxEndOfLine(builder);
        }

        private static void ThrowForMissingRequiredField(string fieldName)
        {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No value for required field {0}", fieldName));
        }

        private static void AppendLinuxEndOfLine(StringBuilder builder)
        {
            builder.Append(TargetNewLine);
        }

        /// <summary>
        /// Replaces the platform newline with "\n", so on Windows "a\r\nb" becomes "a\nb". Where
        /// Environment.NewLine is already "\n", nothing changes.
        /// </summary>
        private static string ToLinuxAdjustedString(this object value)
        {
            return value == null ? string.Empty : value.ToString().Replace(Environment.NewLine, TargetNewLine);
        }
    }
}
