/*
 * Defines a fixed, ordered table of control-file fields. Each entry pairs a field name with a
 * getter that turns a package description into text and a setter that parses text back into it.
 * The table is built once, when the static class is first used, and exposed read-only as
 * OrderedFields. The control-file generator walks it in order to write lines. List fields are
 * written as text joined with a comma and space and read back by splitting on commas. The boolean
 * Essential field is written only as "yes" or left empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    internal static class IpkPackageControlFileFieldInfo
    {
        /// <summary>
        /// The only text ParseBool accepts as true. GenerateString writes it for true and an empty
        /// string for false.
        /// </summary>
        public static readonly string SerializedTrueValue = "yes";

        /// <summary>
        /// Built once during type initialization, so every caller sees the same array instance.
        /// </summary>
        private static readonly IReadOnlyList<IpkPackageControlFileField> _orderedFields = GenerateFields();

        public static IReadOnlyList<IpkPackageControlFileField> OrderedFields => _orderedFields;

        /// <summary>
        /// Mandatory entries come first, then optional ones, and the generator writes lines in
        /// exactly this array order.
        /// </summary>
        private static IReadOnlyList<IpkPackageControlFileField> GenerateFields()
        {
            // Note that the order is important. Do not modify.
            return new[]
            {
                // Required fields.
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Package, package => package.Package, (package, value) => package.Package = value),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Version, package => package.Version.ToString(), (package, value) => package.Version = IpkPackageVersion.Deserialize(value)),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Architecture, package => GenerateString(package.Architecture), (package, value) => package.Architecture = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Maintainer, package => package.Maintainer.ToString(), (package, value) => package.Maintainer = MaintainerIdentifier.Deserialize(value)),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Description, package => package.Description, (package, value) => package.Description = value),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Section, package => package.Section, (package, value) => package.Section = value),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Priority, package => package.Priority.ToPriorityString(), (package, value) => package.Priority = value.DeserializePriority()),
                IpkPackageControlFileField.CreateMandatory(IpkPackageControlFileFieldNames.Source, package => package.Source, (package, value) => package.Source = value),

                // Optional fields.
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Homepage, package => package.Homepage, (package, value) => package.Homepage = value),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Depends, package => GenerateString(package.Depends), (package, value) => package.Depends = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Recommends, package => GenerateString(package.Recommends), (package, value) => package.Recommends = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Suggests, package => GenerateString(package.Suggests), (package, value) => package.Suggests = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Enhance, package => GenerateString(package.Enhances), (package, value) => package.Enhances = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Provides, package => GenerateString(package.Provides), (package, value) => package.Provides = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Conflicts, package => GenerateString(package.Conflicts), (package, value) => package.Conflicts = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Breaks, package => GenerateString(package.Breaks), (package, value) => package.Breaks = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Replaces, package => GenerateString(package.Replaces), (package, value) => package.Replaces = ParseListOfStrings(value)),
                IpkPackageControlFileField.CreateOptional(IpkPackageControlFileFieldNames.Essential, package => GenerateString(package.Essential), (package, value) => package.Essential = ParseBool(value)),
            };
        }

        /// <summary>
        /// Accepts only the exact, case-sensitive text "yes". Values such as "no", "" or "Yes" all
        /// throw ArgumentException, so a false value has no text form that this method can read.
        /// </summary>
        private static bool ParseBool(string input)
        {
            Verifier.VerifyArgumentIsNotNull(input, "input");

            if (SerializedTrueValue.Equals(input))
            {
                return true;
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid value for bool {0}", input));
        }

        /// <summary>
        /// Null passes through as null. Splitting happens before trimming, so "a, b,,c" gives "a",
        /// "b", "c" with the empty entry dropped, while a whitespace-only entry such as the middle
        /// one in "a, ,b" survives as an empty string. The result is a lazy sequence, evaluated
        /// again on each enumeration.
        /// </summary>
        private static IEnumerable<string> ParseListOfStrings(string input)
        {
            if (input == null)
            {
                return null;
            }

            return input.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(paddedVal => paddedVal.Trim());
        }

        /// <summary>
        /// False maps to an empty string, which the generator treats as an absent optional field
        /// and omits.
        /// </summary>
        private static string GenerateString(bool value)
        {
            return value ? SerializedTrueValue : string.Empty;
        }

        /// <summary>
        /// Joins with a comma and space, so ["a", "b"] gives "a, b". An empty list gives "", and a
        /// null list makes string.Join throw ArgumentNullException.
        /// </summary>
        private static string GenerateString(IEnumerable<string> fieldValue)
        {
            return string.Join(", ", fieldValue);
        }
    }

    /// <summary>
    /// One row of the field table: the field name, whether the generator must reject an empty
    /// value, and the delegates that read and write the field.
    /// </summary>
    internal sealed class IpkPackageControlFileField
    {
        public string Name { get; private set; }
        public bool IsMandatory { get; private set; }

        /// <summary>
        /// Delegates are fixed at construction, and instances are only created through
        /// CreateMandatory or CreateOptional.
        /// </summary>
        private readonly FieldSetter _setter;
        private readonly FieldGetter _getter;

        private IpkPackageControlFileField(string name, FieldGetter getter, FieldSetter setter, bool mandatory)
        {
            Name = name;
            _setter = setter;
            _getter = getter;
            IsMandatory = mandatory;
        }

        public static IpkPackageControlFileField CreateMandatory(string name, FieldGetter getter, FieldSetter setter)
        {
            return new IpkPackageControlFileField(name, getter, setter, mandatory: true);
        }

        public static IpkPackageControlFileField CreateOptional(string name, FieldGetter getter, FieldSetter setter)
        {
            return new IpkPackageControlFileField(name, getter, setter, mandatory: false);
        }

        /// <summary>
        /// Reads through the read-only interface, while SetValue needs the concrete
        /// PackageControlFileDescription type.
        /// </summary>
        public string GetValue(IIpkPackageControlFileDescription package)
        {
            return _getter(package);
        }

        public void SetValue(PackageControlFileDescription package, string value)
        {
            _setter(package, value);
        }
    }
}
