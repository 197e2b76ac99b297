/*
 * Gives the test classes a temporary folder per test, wrappers over the library's list and extract
 * calls, and a way to run the built program as a child process. Extract changes the process-wide
 * current directory and puts it back afterwards, which is why classes using it join the
 * non-parallel collection defined here. ControlText chains two extractions, the package and then
 * its control.tar.gz.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder;
using Xunit;

namespace IpkBuilder.Tests
{
    /// <summary>
    /// Extraction writes into the current directory, so every test that extracts runs here, alone.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class CurrentDirectoryCollection
    {
        /// <summary>
        /// Shared by the collection definition and each class's Collection attribute, so both name
        /// the same collection.
        /// </summary>
        public const string Name = "CurrentDirectory";
    }

    /// <summary>
    /// A temporary folder for each test, deleted after it, and the library's calls that read a
    /// package back.
    /// </summary>
    public abstract class PackageTestBase : IDisposable
    {
        protected PackageTestBase()
        {
            // A GUID in the name keeps folders from different tests and classes apart.
            Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ipk-tests-" + Guid.NewGuid())).FullName;
        }

        protected string Root { get; }

        protected string WriteFile(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            // Creates parent folders first, so nested paths such as "data/tool.sh" can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        protected static Dictionary<string, string> List(string archive)
        {
            // Maps each entry path to "owner - group - mode", as the tests' assertions read it.
            return IpkPackageManager.ListArchiveContentsAndProperties(archive);
        }

        protected string Extract(string archive)
        {
            // A fresh folder per extraction, so extracting several archives in one test never
            // mixes their files.
            var folder = Directory.CreateDirectory(Path.Combine(Root, "extracted-" + Guid.NewGuid())).FullName;
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                IpkPackageManager.ExtractArchive(archive);
            }
            finally
            {
                // Restored in finally so an extraction that throws, as with the damaged archive,
                // does not leave the process inside this test's folder.
                Directory.SetCurrentDirectory(previous);
            }
            return folder;
        }

        protected Dictionary<string, string> ListMember(string ipk, string member)
        {
            return List(Path.Combine(Extract(ipk), member));
        }

        protected string ControlText(string ipk)
        {
            // The package's control.tar.gz is itself extracted to reach the control file.
            return File.ReadAllText(Path.Combine(Extract(Path.Combine(Extract(ipk), "control.tar.gz")), "control"));
        }

        protected static (int ExitCode, string Output, string Error) RunProgram(params string[] args)
        {
            // Uses the host named by DOTNET_HOST_PATH when set, otherwise "dotnet" from the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "IpkBuilder.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            using (var process = Process.Start(start))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so neither pipe can fill and stall the child.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output, error.Result);
            }
        }

        public void Dispose()
        {
            // Recursive delete removes everything the test wrote under Root.
            Directory.Delete(Root, recursive: true);
        }
    }
}
