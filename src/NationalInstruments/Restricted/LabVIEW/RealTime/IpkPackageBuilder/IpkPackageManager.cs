using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Exposes APIs to build .ipk packages.
    /// </summary>
    public static class IpkPackageManager
    {
        /// <summary>
        /// These are the fixed member names and contents that make up the package layout.
        /// </summary>
        private static readonly string ControlFileName = "control";
        private static readonly string DebianBinaryFileName = "debian-binary";
        /// <summary>
        /// The trailing newline belongs to the file contents.
        /// </summary>
        private static readonly string DebianBinaryFileContents = "2.0\n";
        private static readonly string ControlTarGzFileName = "control.tar.gz";
        private static readonly string DataTarGzFileName = "data.tar.gz";

        /// <summary>
        /// Creates an .ipk package.
        /// </summary>
        /// <param name="destinationPath">Path where the .ipk package needs to be created.</param>
        /// <param name="controlFileDescription">An object that describes the control file.</param>
        /// <param name="archiveDataMembers">List of data members that are a part of the package.</param>
        public static void BuildIpkPackage(string destinationPath, IIpkPackageControlFileDescription controlFileDescription, IEnumerable<ArchiveDataMember> archiveDataMembers)
        {
            BuildIpkPackage(destinationPath, controlFileDescription, null, archiveDataMembers);
        }

        public static void BuildIpkPackage(string destinationPath, IIpkPackageControlFileDescription controlFileDescription, string controlPath, IEnumerable<ArchiveDataMember> archiveDataMembers)
        {
            // The control folder is staged in a fresh temporary directory so the caller's
            // controlPath is never modified.
            string tempControlPath = CreateUniqueDirectoryUnderTemp();
            try
            {
                if (!string.IsNullOrEmpty(controlPath))
                {
                    var controlDataFiles = Directory.GetFiles(controlPath);
                    foreach (var dataFile in controlDataFiles)
                    {
                        // Only top-level files are copied, and subfolders are ignored. File.Copy
                        // does not overwrite, so two source files with the same name would throw.
                        File.Copy(dataFile, Path.Combine(tempControlPath, Path.GetFileName(dataFile)));
                    }
                }

                string controlFileContents = IpkPackageControlFileGenerator.GenerateControlFile(controlFileDescription);
                string tempControlFilePath = Path.Combine(tempControlPath, ControlFileName);
                // The control file is written after the copied files. A "control" file already
                // present in controlPath would make this call replace it with the generated one.
                File.WriteAllText(tempControlFilePath, controlFileContents);

                BuildIpkPackage(destinationPath, tempControlPath, archiveDataMembers);
            }
            finally
            {
                TryDirectoryDelete(tempControlPath);
            }
        }

        /// <summary>
        /// Creates an .ipk package.
        /// </summary>
        /// <param name="destinationPath">Path where the .ipk package needs to be created.</param>
        /// <param name="controlFolderPath">
        /// A folder that contains a control file in the needed format.
        /// Direct all package manager control data to this file location.
        /// E.g., Pre- and Post-installation scripts, documentation files, etc.
        /// </param>
        /// <param name="archiveDataMembers">List of data members that are a part of the package.</param>
        public static void BuildIpkPackage(
            string destinationPath,
            string controlFolderPath,
            IEnumerable<ArchiveDataMember> archiveDataMembers)
        {
            // A control file is required. Without it, nothing is created and the method throws
            // FileNotFoundException.
            if (File.Exists(Path.Combine(controlFolderPath, ControlFileName)))
            {
                string tempControlPath = CreateUniqueDirectoryUnderTemp();

                try
                {
                    string debianPath = Path.Combine(tempControlPath, DebianBinaryFileName);
                    // WriteAllText uses UTF-8 without a BOM, so the file holds only these four
                    // ASCII bytes.
                    File.WriteAllText(debianPath, DebianBinaryFileContents);

                    // Create control.tar.gz.
                    string controlTarGzPath = Path.Combine(tempControlPath, ControlTarGzFileName);
                    IEnumerable<ArchiveDataMember> controlFileArchiveDataMembers = CreateArchiveDataMembersFromSourceFolder(controlFolderPath);
                    // Control members are added under the "." root. All of them get root ownership
                    // and 0775 permissions from the default overload.
                    LibArchiveWrapper.CreateArchive(controlTarGzPath, controlFileArchiveDataMembers, ArchiveType.TarGz, ".");

                    // Create data.tar.gz
                    string dataTarGzPath = Path.Combine(tempControlPath, DataTarGzFileName);
                    LibArchiveWrapper.CreateArchive(dataTarGzPath, archiveDataMembers, ArchiveType.TarGz, ".");

                    // Construct .ipk
                    var archiveMembers = new[]
                    {
                        // Order is relevant.
                        new ArchiveDataMember(debianPath, string.Empty, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions),
                        new ArchiveDataMember(controlTarGzPath, string.Empty, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions),
                        new ArchiveDataMember(dataTarGzPath, string.Empty, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions),
                    };

                    // The ar members are placed with no directory prefix, so each one appears only
                    // by its file name.
                    LibArchiveWrapper.CreateArchive(destinationPath, archiveMembers, ArchiveType.Ar, string.Empty);
                }
                finally
                {
                    // Cleanup staging folder.
                    TryDirectoryDelete(tempControlPath);
                }
            }
            else
            {
                // The message contains the folder path rather than the full path of the missing
                // file.
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Control file not found in {0}", controlFolderPath));
            }
        }

        public static IEnumerable<ArchiveDataMember> CreateArchiveDataMembersFromSourceFolder(
            string sourcePath)
        {
            return CreateArchiveDataMembersFromSourceFolder(sourcePath, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions);
        }

        public static IEnumerable<ArchiveDataMember> CreateArchiveDataMembersFromSourceFolder(
            string sourcePath,
            string destinationDirectory)
        {
            return CreateArchiveDataMembersFromSourceFolder(sourcePath, PackageConstants.DefaultArchiveFileUserName, PackageConstants.DefaultArchiveFileGroup, PackageConstants.DefaultArchiveFilePermissions, destinationDirectory);
        }

        /// <summary>
        /// Creates a list of ArchiveDataMember that makes up the contents of the .ipk file.
        /// </summary>
        /// <param name="sourcePath">Root folder of the contents of the ipk.</param>
        /// <param name="fileOwner">Owner of the files on the target.</param>
        /// <param name="fileGroup">Group of the files on the target.</param>
        /// <param name="filePermissions">Permissions to set on the files.</param>
        public static IEnumerable<ArchiveDataMember> CreateArchiveDataMembersFromSourceFolder(string sourcePath,
                                                                                              string fileOwner,
                                                                                              string fileGroup,
                                                                                              string filePermissions)
        {
            return CreateArchiveDataMembersFromSourceFolder(sourcePath, fileOwner, fileGroup, filePermissions, string.Empty);
        }

        public static IEnumerable<ArchiveDataMember> CreateArchiveDataMembersFromSourceFolder(string sourcePath,
                                                                                              string fileOwner,
                                                                                              string fileGroup,
                                                                                              string filePermissions,
                                                                                              string destinationDirectory)
        {
            var archiveDataMembers = new List<ArchiveDataMember>();

            // Normalize the source path to include the proper directory separator char.
            if (!sourcePath.EndsWith(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase))
            {
                // The trailing separator makes the removal of the prefix below also strip the
                // leading separator. For example, "C:\src\" and "C:\src\bin\a.so" give "bin\a.so",
                // whose directory is "bin".
                sourcePath += Path.DirectorySeparatorChar;
            }

            // Get full path for files.
            string[] sourceFiles = Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories);

            foreach (string sourceFile in sourceFiles)
            {
                // Get the destination of the file not including the sourcePath from the final destination.
                // Assumes/requires that sourcePath is a root folder.
                string directoryDestination = Path.GetDirectoryName(sourceFile.Replace(sourcePath, string.Empty));
                if (!string.IsNullOrEmpty(destinationDirectory))
                {
                    // For example, destinationDirectory "usr/lib" combined with "bin" gives
                    // "usr/lib\bin" on Windows. The separator used is the host's.
                    directoryDestination = Path.Combine(destinationDirectory, directoryDestination);
                }

                // Construct ArchiveDataMember.                
                var member = new ArchiveDataMember(sourceFile, directoryDestination, fileOwner, fileGroup, filePermissions);

                archiveDataMembers.Add(member);
            }

            return archiveDataMembers;
        }

        internal static Dictionary<string, string> ListArchiveContentsAndProperties(string filePath)
        {
            return LibArchiveWrapper.ListArchiveContentsAndProperties(filePath);
        }

        internal static void ExtractArchive(string filePath)
        {
            LibArchiveWrapper.ExtractArchive(filePath);
        }

        /// <summary>
        /// Creates a temp directory and returns its path.
        /// </summary>
        private static string CreateUniqueDirectoryUnderTemp()
        {
            // A GUID name keeps concurrent builds from sharing a staging folder.
            Guid folderId = Guid.NewGuid();
            string tempDir = Path.Combine(Path.GetTempPath(), folderId.ToString());
            Directory.CreateDirectory(tempDir);

            return tempDir;
        }

        /// <summary>
        /// Attempts to delete the given directory. Ignores any errors.
        /// </summary>
        private static bool TryDirectoryDelete(string tempControlPath)
        {
            try
            {
                // This is a recursive delete. A failure is only logged, so it never hides an
                // exception coming from the caller's try block.
                Directory.Delete(tempControlPath, recursive: true);
                return true;
            }
            catch (Exception)
            {
                Console.Error.WriteLine(string.Format(CultureInfo.InvariantCulture, "IpkPackageManager: Failed to cleanup directory: {0}.", tempControlPath));
            }

            return false;
        }
    }
}
