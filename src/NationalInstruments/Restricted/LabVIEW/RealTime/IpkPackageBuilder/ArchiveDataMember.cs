using NationalInstruments;
using System.IO;
using System.Text;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Member of the archive to be added to the IPK.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ArchiveDataMember
    {
        private string _filePath;
        private string _targetDestinationDirectory;

        /// <summary>
        /// Path to the file information to add to the ipk.
        /// </summary>
        public string FilePath
        {
            get{ return _filePath; }
            set {
                // Null and empty paths are rejected; whitespace passes.
                value.VerifyArgumentIsNotNullOrEmpty(nameof(value));
                _filePath = value;
            }
        }

        /// <summary>
        /// Specifies the destination directory to where the file indicated by the FilePath parameter will be written to on the target.
        /// </summary>
        public string TargetDestinationDirectory
        {
            get { return _targetDestinationDirectory; }
            set
            {
                value.VerifyArgumentIsNotNull(nameof(value));
                // An empty string is accepted and converts to an empty directory.
                _targetDestinationDirectory = ConvertPosixPathToRelativeLocalPath(value);
            }
        }

        /// <summary>
        /// File path owner.
        /// </summary>
        public string FileOwner { set; get; }

        /// <summary>
        /// File group.
        /// </summary>
        public string FileGroup { set; get; }

        /// <summary>
        /// Posix octal file permissions for the entry.
        /// </summary>
        public string FilePermissions { set; get; }

        /// <summary>
        /// Constructor used to create the class.
        /// </summary>
        /// <param name="filePath">file path of the asset to add to the ipk.</param>
        /// <param name="targetDestinationDirectory">directory were the file will be added to the ipk.</param>
        /// <param name="fileOwner">file owner when added to the ipk.</param>
        /// <param name="fileGroup">file group when added.</param>
        /// <param name="filePermissions">file permissions in posix format.</param>
        public ArchiveDataMember(string filePath, string targetDestinationDirectory, string fileOwner, string fileGroup, string filePermissions)
        {
            _filePath = filePath;
            TargetDestinationDirectory = targetDestinationDirectory;
            FileOwner = fileOwner;
            FileGroup = fileGroup;
            FilePermissions = filePermissions;
        }

        private string DebuggerDisplay
        {
            get
            {
                // Combines only the directory and the file name, for display in the debugger.
                return Path.Combine(_targetDestinationDirectory, Path.GetFileName(_filePath));
            }
        }

        private string ConvertPosixPathToRelativeLocalPath(string unixPath)
        {
            char[] splitCharacters = { '/', '\\' };
            // Both slash kinds split the path and empty parts are dropped, so leading, trailing
            // and doubled separators vanish: "/usr//lib/" becomes "usr\lib\" on Windows. A
            // non-empty result is always relative and ends with the local separator; "/" or ""
            // gives "".
            var unixPathComponents = unixPath.Split(splitCharacters, System.StringSplitOptions.RemoveEmptyEntries);

            var localPathBuilder = new StringBuilder();
            foreach (string pathComponent in unixPathComponents)
            {
                localPathBuilder.Append(pathComponent).Append(Path.DirectorySeparatorChar);
            }
            return localPathBuilder.ToString();
        }
    }
}
