/*
 * Runs the built program end to end with different command lines and inspects the package it
 * writes, its exit code and its two output streams. Each test stages a folder "app" with a script
 * and a README under stage, and by default the package appears beside the data folder as
 * name_version_architecture.ipk. Member contents are read back through PackageTestBase, so the
 * class joins the current-directory collection.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace IpkBuilder.Tests
{
    /// <summary>
    /// Runs the built IpkBuilder as a child process, since a failed parse ends the process.
    /// </summary>
    [Collection(CurrentDirectoryCollection.Name)]
    public sealed class ProgramTests : PackageTestBase
    {
        private readonly string _app;

        public ProgramTests()
        {
            WriteFile("stage/app/bin/run.sh", "echo run");
            WriteFile("stage/app/README", "readme");
            _app = Path.Combine(Root, "stage", "app");
        }

        /// <summary>
        /// For data at stage/app with name demo, version 1.2.3 and architecture x64 the default
        /// output is stage/demo_1.2.3_x64.ipk.
        /// </summary>
        private string PackageNextToData => Path.Combine(Root, "stage", "demo_1.2.3_x64.ipk");

        [Theory]
        [InlineData("")]
        [InlineData("/")]
        public void DataFolder_BuildsPackageNextToTheData(string trailingSeparator)
        {
            // A trailing separator on the data path must not change where the package goes or what
            // it is called.
            var result = RunProgram("-p", _app + trailingSeparator, "-n", "demo", "-v", "1.2.3", "-a", "x64");

            Assert.Equal(0, result.ExitCode);
            Assert.Equal($"Creating demo_1.2.3_x64.ipk...\nCreated {PackageNextToData}\n", result.Output);
            // The members must come in this order, and debian-binary holds "2.0\n".
            Assert.Equal(new[] { "debian-binary", "control.tar.gz", "data.tar.gz" }, List(PackageNextToData).Keys);
            var members = Extract(PackageNextToData);
            Assert.Equal("2.0\n", File.ReadAllText(Path.Combine(members, "debian-binary")));
            // With no other options the description is "IPK Builder Demo package" and Source
            // repeats the package name.
            Assert.Equal(
                "Package: demo\nVersion: 1.2.3\nArchitecture: x64\nMaintainer: Example Package Maintainers <maintainers@packages.example>\n" +
                "Description: IPK Builder Demo package\nSection: misc\nPriority: optional\nSource: demo\n",
                ControlText(PackageNextToData));
            var data = List(Path.Combine(members, "data.tar.gz"));
            // Both files and folders get root, root and 775, and the data folder keeps its own
            // name "app" at the top.
            Assert.Equal("root - root - 775", data["./app/bin/run.sh"]);
            Assert.Equal("root - root - 775", data["./app/bin/"]);
            Assert.Contains("./app/README", data.Keys);
        }

        [Fact]
        public void SeveralPaths_PutASingleFileAtTheRoot()
        {
            var single = WriteFile("stage/notes.txt", "notes");

            // The path option takes several values: a folder keeps its name while a single file
            // goes to the root.
            var result = RunProgram("-p", _app, single, "-n", "demo", "-v", "1.2.3", "-a", "x64");

            Assert.Equal(0, result.ExitCode);
            var data = ListMember(PackageNextToData, "data.tar.gz");
            Assert.Contains("./notes.txt", data.Keys);
            Assert.Contains("./app/bin/run.sh", data.Keys);
        }

        [Fact]
        public void OutputOption_PutsThePackageInThatFolder()
        {
            var output = Directory.CreateDirectory(Path.Combine(Root, "out")).FullName;

            var result = RunProgram("-p", _app, "-n", "demo", "-v", "1.2.3", "-a", "x64", "-o", output);

            Assert.Equal(0, result.ExitCode);
            Assert.True(File.Exists(Path.Combine(output, "demo_1.2.3_x64.ipk")));
            // With an output folder given, nothing is written beside the data.
            Assert.False(File.Exists(PackageNextToData));
        }

        [Fact]
        public void ControlOption_PutsTheScriptsBesideTheControlFile()
        {
            WriteFile("scripts/postinst", "#!/bin/sh\n");

            var result = RunProgram("-p", _app, "-n", "demo", "-v", "1.2.3", "-a", "x64", "-c", Path.Combine(Root, "scripts"));

            Assert.Equal(0, result.ExitCode);
            var control = ListMember(PackageNextToData, "control.tar.gz");
            Assert.Contains("./control", control.Keys);
            Assert.Contains("./postinst", control.Keys);
        }

        [Fact]
        public void AttributeOption_SetsKnownFieldsAndAppendsOthers()
        {
            // Each value splits at its first colon, so "X-Origin:a:b" keeps "a:b" as the value.
            var result = RunProgram("-p", _app, "-n", "demo", "-v", "1.2.3", "-a", "x64", "-t", "Depends:libc6", "X-Origin:a:b", "Priority:extra");

            Assert.Equal(0, result.ExitCode);
            var lines = ControlText(PackageNextToData).Split('\n');
            Assert.Contains("Priority: extra", lines);
            // Priority replaces the default in place; the others follow the eight standard lines
            // in the order given, and the trailing newline leaves an empty last piece.
            Assert.Equal(new[] { "Depends: libc6", "X-Origin: a:b", string.Empty }, lines.Skip(8));
        }

        [Theory]
        [InlineData("nocolon")]
        [InlineData(":value")]
        public void MalformedAttribute_PrintsUsageAndBuildsNothing(string attribute)
        {
            // A value without a colon or with an empty name ends the run with exit code 1 and the
            // usage text, which lists "-t, --attribute".
            var result = RunProgram("-p", _app, "-n", "demo", "-v", "1.2.3", "-a", "x64", "-t", attribute);

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("-t, --attribute", result.Error);
            Assert.False(File.Exists(PackageNextToData));
        }

        [Theory]
        [InlineData("Required option -v, --version is missing.", "-n", "demo", "-a", "x64")]
        [InlineData("Unknown option or value -x.", "-n", "demo", "-v", "1.2.3", "-a", "x64", "-x")]
        [InlineData("Option -n takes one value.", "-n", "-v", "1.2.3", "-a", "x64")]
        [InlineData("", "--help")]
        public void BadCommandLine_PrintsUsageWithTheFaultAndBuildsNothing(string fault, params string[] args)
        {
            // The path is always supplied, so only the listed fault is at issue; for "--help" the
            // expected fault is empty and only the usage is checked.
            var result = RunProgram(new[] { "-p", _app }.Concat(args).ToArray());

            // Only the usage and errors go to standard error; standard output stays empty and no
            // package is made.
            Assert.NotEqual(0, result.ExitCode);
            Assert.StartsWith(fault, result.Error);
            Assert.Contains("-p, --path", result.Error);
            Assert.Empty(result.Output);
            Assert.False(File.Exists(PackageNextToData));
        }

        [Fact]
        public void LvuserHome_IsOwnedByLvuserWithSetGroupId()
        {
            // Only the lvuser folder under home and what lies below it change owner.
            WriteFile("stage/home/lvuser/app/run.sh", "echo run");

            var result = RunProgram("-p", Path.Combine(Root, "stage", "home"), "-n", "demo", "-v", "1.2.3", "-a", "x64");

            Assert.Equal(0, result.ExitCode);
            var data = ListMember(PackageNextToData, "data.tar.gz");
            Assert.Equal("root - root - 775", data["./home/"]);
            // The lvuser folder gets owner lvuser, group ni and mode 2775, the leading 2 being the
            // set-group-id bit; its subfolders get 775 without that bit and files stay root-owned.
            Assert.Equal("lvuser - ni - 2775", data["./home/lvuser/"]);
            Assert.Equal("lvuser - ni - 775", data["./home/lvuser/app/"]);
            Assert.Equal("root - root - 775", data["./home/lvuser/app/run.sh"]);
        }
    }
}
