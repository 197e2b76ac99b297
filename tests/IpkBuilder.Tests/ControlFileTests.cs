/*
 * Checks the control-file description: the validation in its setters, the routing of constructor
 * attributes that name known fields into typed properties, equality and hashing, the parsing of
 * versions, maintainers and priorities, and the text the generator writes. These tests touch no
 * files and share no state, so they stay outside the current-directory collection.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder;
using Xunit;

namespace IpkBuilder.Tests
{
    public sealed class ControlFileTests
    {
        /// <summary>
        /// Package "demo", version 1.2.3, architectures x64 and arm; a null attribute dictionary
        /// passes no extra fields.
        /// </summary>
        private static PackageControlFileDescription Description(Dictionary<string, string> attributes = null)
        {
            return new PackageControlFileDescription("demo", IpkPackageVersion.CreateFromNumbers(1, 2, 3), new[] { "x64", "arm" }, "Demo", attributes);
        }

        [Fact]
        public void Setters_RejectInvalidValues()
        {
            var description = Description();

            // A two-letter name and one with a capital letter are both refused, while "demo" is
            // accepted by the constructor.
            Assert.Throws<ArgumentException>(() => description.Package = "ab");
            Assert.Throws<ArgumentException>(() => description.Package = "Demo");
            Assert.Throws<ArgumentNullException>(() => description.Package = null);
            Assert.Throws<ArgumentException>(() => description.Section = "Misc");
            Assert.Throws<ArgumentException>(() => description.Source = "not a source");
            Assert.Throws<ArgumentException>(() => description.Homepage = "www.example.com");
            // One bad entry, the capitalised "B", fails the whole list.
            Assert.Throws<ArgumentException>(() => description.Depends = new[] { "ok-pkg", "B" });
            Assert.Throws<ArgumentException>(() => description.Architecture = new[] { "x 64" });
            // Attribute names beginning with "#" or containing ":" are refused.
            Assert.Throws<ArgumentException>(() => description.Attributes = new Dictionary<string, string> { ["#note"] = "v" });
            Assert.Throws<ArgumentException>(() => description.Attributes = new Dictionary<string, string> { ["a:b"] = "v" });

            // What the setters accept: an absolute URL as source, an empty homepage, and an empty
            // attribute value.
            description.Source = "https://example.com/src";
            description.Homepage = string.Empty;
            description.Attributes = new Dictionary<string, string> { ["X-Note"] = string.Empty };
            Assert.Equal("https://example.com/src", description.Source);
        }

        [Fact]
        public void Attributes_NamingKnownFields_AreRoutedAndValidated()
        {
            // Keys naming known fields go to typed properties and leave Attributes, so only
            // "X-Build" remains there.
            var description = Description(new Dictionary<string, string>
            {
                ["Depends"] = "libc6,,zlib ",
                ["Essential"] = "yes",
                ["Priority"] = "EXTRA",
                ["Maintainer"] = "Ops Team <ops@example.com>",
                ["X-Build"] = "42",
            });

            // "libc6,,zlib " is split on commas, the empty piece dropped and the trailing space
            // trimmed, giving two names.
            Assert.Equal(new[] { "libc6", "zlib" }, description.Depends);
            Assert.True(description.Essential);
            // "EXTRA" matches Extra, so priority parsing ignores case.
            Assert.Equal(IpkPackagePriority.Extra, description.Priority);
            Assert.Equal("Ops Team <ops@example.com>", description.Maintainer.ToString());
            Assert.Equal(new[] { "X-Build" }, description.Attributes.Keys);
            // Essential accepts "yes" but refuses "no"; a relative homepage and an unparseable
            // version fail at construction.
            Assert.Throws<ArgumentException>(() => Description(new Dictionary<string, string> { ["Essential"] = "no" }));
            Assert.Throws<ArgumentException>(() => Description(new Dictionary<string, string> { ["Homepage"] = "relative/page" }));
            Assert.Throws<FormatException>(() => Description(new Dictionary<string, string> { ["Version"] = "1.x" }));
        }

        [Fact]
        public void Equality_ComparesEveryFieldAndHashesPackageAndVersion()
        {
            var first = Description();
            var second = Description();

            // Equal field values make == and Equals true and give the same hash.
            Assert.True(first == second);
            Assert.True(first.Equals((object)second));
            Assert.Equal(first.GetHashCode(), second.GetHashCode());

            second.Depends = new[] { "libc6" };
            // Changing one field such as Depends breaks equality; comparing with a string or with
            // null is false rather than an exception.
            Assert.True(first != second);
            Assert.False(first.Equals((object)"demo"));
            Assert.False(first == null);
        }

        [Fact]
        public void VersionMaintainerAndPriority_ParseAndRejectBadInput()
        {
            Assert.Equal("1.20.3", IpkPackageVersion.CreateFromNumbers(1, 20, 3).ToString());
            // Leading zeros are dropped when parsing: "01.2" becomes "1.2", and null parses to
            // null.
            Assert.Equal("1.2", IpkPackageVersion.Deserialize("01.2").ToString());
            Assert.Null(IpkPackageVersion.Deserialize(null));
            // An empty part gives FormatException, a part too large for an int gives
            // OverflowException, and no numbers at all gives ArgumentException.
            Assert.Throws<FormatException>(() => IpkPackageVersion.Deserialize("1..2"));
            Assert.Throws<OverflowException>(() => IpkPackageVersion.Deserialize("1.99999999999"));
            Assert.Throws<ArgumentException>(() => IpkPackageVersion.CreateFromNumbers());

            Assert.Equal("Ann <ann@example.com>", MaintainerIdentifier.Create("Ann", "ann@example.com").ToString());
            // Extra spaces between name and address collapse to one, but missing angle brackets or
            // a trailing space are refused.
            Assert.Equal("Ann <ann@example.com>", MaintainerIdentifier.Deserialize("  Ann   <ann@example.com>").ToString());
            Assert.Null(MaintainerIdentifier.Deserialize(null));
            Assert.Throws<ArgumentException>(() => MaintainerIdentifier.Deserialize("Ann ann@example.com"));
            Assert.Throws<ArgumentException>(() => MaintainerIdentifier.Deserialize("Ann <ann@example.com> "));
            Assert.Throws<ArgumentNullException>(() => MaintainerIdentifier.Create(null, "ann@example.com"));

            // The default priority prints as "optional"; lowercase names parse, while unknown or
            // empty text throws.
            Assert.Equal("optional", IpkPackagePriority.Default.ToPriorityString());
            Assert.Equal(IpkPackagePriority.Required, "required".DeserializePriority());
            Assert.Throws<ArgumentException>(() => "urgent".DeserializePriority());
            Assert.Throws<ArgumentException>(() => string.Empty.DeserializePriority());
        }

        [Fact]
        public void GenerateControlFile_WritesFieldsInOrderWithExtrasLast()
        {
            // Recommends is a known field passed through attributes; the expected text shows it
            // written after Homepage and before the extra X-Note.
            var description = Description(new Dictionary<string, string> { ["X-Note"] = string.Empty, ["Recommends"] = "extra-tools" });
            description.Homepage = "https://example.com";

            // Fixed order: Package, Version, Architecture joined with ", ", the default
            // Maintainer, Description, Section misc, Priority optional, Source defaulting to the
            // package name, Homepage, then the rest; an empty value still writes "X-Note: ".
            Assert.Equal(
                "Package: demo\nVersion: 1.2.3\nArchitecture: x64, arm\nMaintainer: Example Package Maintainers <maintainers@packages.example>\n" +
                "Description: Demo\nSection: misc\nPriority: optional\nSource: demo\nHomepage: https://example.com\nRecommends: extra-tools\nX-Note: \n",
                IpkPackageControlFileGenerator.GenerateControlFile(description));

            // Emptying a required field lets the object exist but makes generation fail, with the
            // message naming the field.
            description.Description = string.Empty;
            var error = Assert.Throws<ArgumentException>(() => IpkPackageControlFileGenerator.GenerateControlFile(description));
            Assert.Equal("No value for required field Description", error.Message);
        }
    }
}
