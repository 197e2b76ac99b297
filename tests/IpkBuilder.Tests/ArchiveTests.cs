/*
 * Exercises the package library's archive layer: whole-package builds through the three
 * BuildIpkPackage overloads, turning a source folder into data members, and writing, listing and
 * extracting tar.gz and ar archives, including a truncated one. Each test writes its inputs under
 * the temporary Root from PackageTestBase and reads results back through that base's List,
 * Extract, ListMember and ControlText helpers. The class joins the current-directory collection
 * because extraction writes into the process's current directory.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder;
using Xunit;

namespace IpkBuilder.Tests
{
    [Collection(CurrentDirectoryCollection.Name)]
    public sealed class ArchiveTests : PackageTestBase
    {
        /// <summary>
        /// The smallest description the builds need: package "tool", version 2.0 and architecture
        /// "all", so the generated control text starts with known lines.
        /// </summary>
        private static PackageControlFileDescription Description()
        {
            return new PackageControlFileDescription("tool", IpkPackageVersion.CreateFromNumbers(2, 0), new[] { "all" }, "A tool");
        }

        [Fact]
        public void BuildIpkPackage_FromEachOverload_WritesTheControlArchive()
        {
            // CreateArchive roots each member in place, so every build gets members of its own.
            var tool = WriteFile("data/tool.sh", "echo");
            Func<string, ArchiveDataMember[]> data = destination => new[] { new ArchiveDataMember(tool, destination, "root", "root", "0755") };
            WriteFile("scripts/prerm", "#!/bin/sh\n");
            // Folder holding a ready-made control file, which the third overload takes in place of
            // a description.
            var ready = Path.GetDirectoryName(WriteFile("ready/control", "Package: ready\n"));
            var fromDescription = Path.Combine(Root, "a.ipk");
            var withScripts = Path.Combine(Root, "b.ipk");
            var fromFolder = Path.Combine(Root, "c.ipk");

            IpkPackageManager.BuildIpkPackage(fromDescription, Description(), data("usr/bin"));
            // The destination here has a leading slash; the data-key comparison below shows it
            // ends up at the same "./usr/bin/tool.sh" as "usr/bin".
            IpkPackageManager.BuildIpkPackage(withScripts, Description(), Path.Combine(Root, "scripts"), data("/usr/bin"));
            IpkPackageManager.BuildIpkPackage(fromFolder, ready, data("usr/bin"));

            Assert.StartsWith("Package: tool\nVersion: 2.0\nArchitecture: all\n", ControlText(fromDescription));
            // Sorted with an ordinal comparer so the check does not depend on the order the
            // listing returns; prerm comes from the scripts folder beside the generated control.
            Assert.Equal(new[] { "./", "./control", "./prerm" }, ListMember(withScripts, "control.tar.gz").Keys.OrderBy(key => key, StringComparer.Ordinal));
            Assert.Equal("Package: ready\n", ControlText(fromFolder));
            // Listing values read "owner - group - mode", and the member's "0755" shows as "755".
            Assert.Equal("root - root - 755", ListMember(fromFolder, "data.tar.gz")["./usr/bin/tool.sh"]);
            Assert.Equal(ListMember(fromFolder, "data.tar.gz").Keys, ListMember(withScripts, "data.tar.gz").Keys);
            // The data folder has no control file, so this build fails and, as the next line
            // checks, leaves no package behind.
            Assert.Throws<FileNotFoundException>(() => IpkPackageManager.BuildIpkPackage(Path.Combine(Root, "d.ipk"), Path.Combine(Root, "data"), data("usr/bin")));
            Assert.False(File.Exists(Path.Combine(Root, "d.ipk")));
        }

        [Fact]
        public void CreateArchiveDataMembersFromSourceFolder_CarriesOwnerGroupModeAndDestination()
        {
            WriteFile("source/lib/libx.so", "x");
            WriteFile("source/top.txt", "t");
            var archive = Path.Combine(Root, "data.tar.gz");

            // Owner admin, group staff, mode 0640 and destination opt/x, so each file lands under
            // ./opt/x/ keeping its path below the source folder.
            var members = IpkPackageManager.CreateArchiveDataMembersFromSourceFolder(Path.Combine(Root, "source"), "admin", "staff", "0640", "opt/x").ToList();
            LibArchiveWrapper.CreateArchive(archive, members, ArchiveType.TarGz, ".");

            var contents = List(archive);
            Assert.Equal("admin - staff - 640", contents["./opt/x/lib/libx.so"]);
            Assert.Equal("admin - staff - 640", contents["./opt/x/top.txt"]);
            // The directory entry shows 775 rather than the 640 given, so the mode passed here
            // reaches files and not folders.
            Assert.Equal("admin - staff - 775", contents["./opt/x/lib/"]);
            var defaults = IpkPackageManager.CreateArchiveDataMembersFromSourceFolder(Path.Combine(Root, "source")).Single(member => member.FilePath.EndsWith("top.txt"));
            // With no arguments the members default to root, root, 0775 and an empty destination.
            Assert.Equal(new[] { "root", "root", "0775", string.Empty }, new[] { defaults.FileOwner, defaults.FileGroup, defaults.FilePermissions, defaults.TargetDestinationDirectory });
        }

        [Theory]
        [InlineData(ArchiveType.TarGz, "./docs/big.txt")]
        [InlineData(ArchiveType.Ar, "big.txt")]
        public void CreateArchive_ReadsBackAndExtractsWhatItWrote(ArchiveType archiveType, string entry)
        {
            // Several read blocks of data, so extraction copies more than one block.
            var random = new Random(7);
            var text = new string(Enumerable.Range(0, 300000).Select(i => "0123456789abcdef"[random.Next(16)]).ToArray());
            var source = WriteFile("big.txt", text);
            var archive = Path.Combine(Root, "out.archive");

            // For ar the destination and root are both empty, so the entry is plain "big.txt"; for
            // tar.gz "docs" under "." gives "./docs/big.txt".
            LibArchiveWrapper.CreateArchive(archive, new[] { new ArchiveDataMember(source, archiveType == ArchiveType.Ar ? string.Empty : "docs", "ops", "ops", "0600") }, archiveType, archiveType == ArchiveType.Ar ? string.Empty : ".");

            Assert.EndsWith("600", List(archive)[entry]);
            Assert.Equal(text, File.ReadAllText(Path.Combine(Extract(archive), entry)));
        }

        [Fact]
        public void DamagedArchive_ThrowsLibArchiveErrorNamingTheEntryPoint()
        {
            var random = new Random(3);
            // Two million random hex digits compress to roughly half, so cutting at 400000 bytes
            // below lands inside this one entry's data.
            var source = WriteFile("big.txt", new string(Enumerable.Range(0, 2000000).Select(i => "0123456789abcdef"[random.Next(16)]).ToArray()));
            var archive = Path.Combine(Root, "whole.tar.gz");
            LibArchiveWrapper.CreateArchive(archive, new[] { new ArchiveDataMember(source, string.Empty, "root", "root", "0644") }, ArchiveType.TarGz, ".");
            var damaged = Path.Combine(Root, "cut.tar.gz");
            File.WriteAllBytes(damaged, File.ReadAllBytes(archive).Take(400000).ToArray());

            var listing = Assert.Throws<LibArchiveErrorException>(() => List(damaged));
            var extraction = Assert.Throws<LibArchiveErrorException>(() => Extract(damaged));

            // Listing skips over entry data and extraction reads it block by block, so each
            // reports the libarchive call that hit the cut.
            Assert.StartsWith("libarchive error in archive_read_data_skip:", listing.Message);
            Assert.StartsWith("libarchive error in archive_read_data_block:", extraction.Message);
        }
    }
}
