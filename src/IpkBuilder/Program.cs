/*
 * Turns command-line options into an IPK package. The parsed Options supply the control-file
 * fields, each "name:value" attribute becomes a dictionary entry, and each data path becomes one
 * or more archive members. The output directory defaults to the folder holding the data, and the
 * file name is built from package, version and architecture before IpkPackageManager writes the
 * package. Main returns 1 when an attribute is malformed and 0 after the package is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder;
using CommandLine;
using CommandLine.Text;

namespace IpkBuilder
{
    /// <summary>
    /// The command line data.
    /// </summary>
    internal sealed class Options
    {
        [Option('c', "control", HelpText = "Optional path to a directory containing one or more control scripts to include in the package.", Required = false)]
        public string ControlPath { get; set; }

        [OptionArray('p', "path", HelpText = "One or more paths to the data to put in the package, relative to the target's root.", Required = true)]
        public string[] DataPaths { get; set; }

        [Option('n', "name", HelpText = "The name of the package to create.", Required = true)]
        public string PackageName { get; set; }

        [Option('a', "architecture", HelpText = "The package's architecture.", Required = true)]
        public string Architecture { get; set; }

        [Option('o', "output", HelpText = "Directory to save the package. Defaults to next to the data path.", Required = false)]
        public string OutputPath { get; set; }

        [Option('v', "version", HelpText = "The package version.", Required = true)]
        public string Version { get; set; }

        /// <summary>
        /// Each value needs a colon with a non-empty name before it, and Main rejects anything
        /// else.
        /// </summary>
        [OptionArray('t', "attribute", HelpText = "Additional control attributes to include in the form name:value.", Required = false)]
        public string[] Attributes { get; set; }

        /// <summary>
        /// AutoBuild makes the usage text from the option attributes above, and Main also prints it
        /// when an attribute is malformed.
        /// </summary>
        [HelpOption]
        public string GetUsage()
        {
            return HelpText.AutoBuild(this);
        }
    }
    
    internal class Program
    {
        static int Main(string[] args)
        {
            var options = new Options();
            Parser.Default.ParseArgumentsStrict(args, options);

            // Stays null when no attributes are given, and is handed on as null then.
            Dictionary<string, string> additionalAttributes = null;
            if (options.Attributes != null && options.Attributes.Length > 0)
            {
                additionalAttributes = new Dictionary<string, string>(options.Attributes.Length);
                foreach (var attribute in options.Attributes)
                {
                    var attributeComponents = attribute.Split(new[] { ':' }, 2);
                    if (attributeComponents.Length != 2 || attributeComponents[0].Length == 0)
                    {
                        Parser.Default.Settings.HelpWriter.Write(options.GetUsage());
                        return 1;
                    }

                    additionalAttributes[attributeComponents[0]] = attributeComponents[1];
                }
            }
                
            // The version string is split on dots and each part is parsed as an unsigned integer,
            // so "1.2.3" is accepted and "1.a" throws from uint.Parse.
            var controlFile = new PackageControlFileDescription(
                options.PackageName, IpkPackageVersion.Deserialize(options.Version), new[] { options.Architecture },
                description: "IPK Builder Demo package",
                attributes: additionalAttributes);
            // Joins the three parts with underscores, for example "demo_1.2.3_x64.ipk".
            var archiveName = $"{controlFile.Package}_{controlFile.Version}_{options.Architecture}.ipk";

            var archiveDataMembers = new List<ArchiveDataMember>();

            // Only the first path whose parent folder is non-empty sets the default output
            // directory. A bare relative name like "a.txt" has an empty parent, so if no other
            // path supplies a folder, the package lands in the working directory.
            foreach (var dataPath in options.DataPaths)
            {
                // Throws if the path does not exist, before any package is written.
                var fileAttributes = File.GetAttributes(dataPath);
                if (fileAttributes.HasFlag(FileAttributes.Directory))
                {
                    // To minimize frustration, archive as a folder if the target is a directory.
                    // A trailing separator is dropped first, so "stage/app/" still names "app".
                    var lastFolderName = Path.GetFileName(Path.TrimEndingDirectorySeparator(dataPath));
                    archiveDataMembers.AddRange(IpkPackageManager.CreateArchiveDataMembersFromSourceFolder(dataPath, lastFolderName));
                }
                else
                {
                    // A single file is added with an empty target destination directory.
                    archiveDataMembers.Add(new ArchiveDataMember(dataPath, string.Empty, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions));
                }

                // If the output path was not overridden...
                if (string.IsNullOrEmpty(options.OutputPath))
                {
                    // Put it in the same directory as the data.
                    options.OutputPath = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dataPath));
                }
            }

            var outputPath = Path.Combine(options.OutputPath, archiveName);
            Console.WriteLine("Creating {0}...", archiveName);
            
            // The control-script directory is null when -c is omitted and is passed through as
            // given.
            IpkPackageManager.BuildIpkPackage(outputPath, controlFile, options.ControlPath, archiveDataMembers);

            Console.WriteLine("Created {0}", outputPath);
            return 0;
        }
    }
}
