/*
 * Holds default octal permission strings and the owner and group names, as shared public
 * constants.
 */
namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    public static class PackageConstants
    {
        public const string DefaultArchiveDirectoryPermissions = "0775";
        public const string DefaultArchiveFilePermissions = "0775";
        public const string DefaultArchiveFileUserName = "root";
        public const string DefaultArchiveFileGroup = "root";
    }
}
