using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using NationalInstruments.Core;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Specifies the archive type when creating a new archive.
    /// This determines the compression algorithm that is used when the archive is constructed.
    /// </summary>
    public enum ArchiveType
    {
        /// <summary>
        /// Specifies the archive type is tar zip.  This uses the platform-independent LibArchive archive format
        /// and GZip compression.
        /// </summary>
        TarGz,

        /// <summary>
        /// Specifies the archive type is ar.  This is the archive format used by the debian package manager.
        /// </summary>
        Ar,
    }

    /// <summary>
    /// Provides a list of methods used to handle LibArchive calls.
    /// </summary>
    public static class LibArchiveWrapper
    {
        /// <summary>
        /// Shape shared by every native call that takes only an archive handle and returns a
        /// libarchive status code, so NativeMethodWrapper can check them all the same way.
        /// </summary>
        private delegate int NativeMethodDelegate(IntPtr archive);

        /// <summary>
        /// libarchive status codes. EOF is positive and OK is zero; the negative codes get more
        /// severe as they fall, so a "result &lt; threshold" check decides which severities throw.
        /// </summary>
        private const int ArchiveEof = 1;
        private const int ArchiveOk = 0;
        private const int ArchiveRetry = -10;
        private const int ArchiveWarn = -20;
        private const int ArchiveFailed = -25;
        private const int ArchiveFatal = -30;

        /// <summary>
        /// Bits of the libarchive extraction option mask. They combine with | and are passed as one
        /// int to ArchiveWriteDiskSetOptions.
        /// </summary>
        private const int ArchiveExtractOwner = 0x0001;
        private const int ArchiveExtractPerm = 0x0002;
        private const int ArchiveExtractTime = 0x0004;
        private const int ArchiveExtractNoOverwrite = 0x0008;
        private const int ArchiveExtractUnlink = 0x0010;
        private const int ArchiveExtractAcl = 0x0020;
        private const int ArchiveExtractFileFlags = 0x0040;
        private const int ArchiveExtractXattr = 0x0080;
        private const int ArchiveExtractSecureSymLinks = 0x0100;
        private const int ArchiveExtractSecureNoDotDot = 0x0200;
        private const int ArchiveExtractNoAutoDir = 0x0400;
        private const int ArchiveExtractNoOverwriteNewer = 0x0800;
        private const int ArchiveExtractSparse = 0x1000;
        private const int ArchiveExtractMacMetadata = 0x2000;
        private const int ArchiveExtractNoHfsCompression = 0x4000;
        private const int ArchiveExtractHfsCompressionForced = 0x8000;
        private const int ArchiveExtractSecureNoAbsolutePaths = 0x10000;
        private const int ArchiveExtractClearNoChangeFileFlags = 0x20000;

        /// <summary>
        /// The standard code for directories.
        /// </summary>
        public const string LibArchiveDirectoryFileTypeConstant = "0040000";

        /// <summary>
        /// The standard code for regular files.
        /// </summary>
        public const string LibArchiveRegularFileTypeConstant = "0100000";

        /// <summary>
        /// The directory level of /home/lvuser under the "." root, with the local separator.
        /// </summary>
        private static readonly string LvuserHomeLevel = Path.Combine(".", "home", "lvuser");

        #region Native Method Wrappers

        /// <summary>
        /// Adds the GZip Filter to the archive handle.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteAddFilterGZip(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteAddFilterGZip, archive);
        }

        /// <summary>
        /// Adds the POSIX Restricted Format to the archive handle.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteSetFormatPaxRestricted(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteSetFormatPaxRestricted, archive);
        }

        /// <summary>
        /// Adds the BSD ar Format to the archive handle.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteSetFormatArBsd(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteSetFormatArBsd, archive);
        }

        /// <summary>
        /// Opens the archive filename for writing. The file will be overwritten if it already exists and truncated to zero-length.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        /// <param name="destinationPath">The path to the destination archive.</param>
        private static void ArchiveWriteOpenFileName(IntPtr archive, string destinationPath)
        {
            var result = NativeMethods.ArchiveWriteOpenFileName(archive, destinationPath);

            // Any negative code throws, including ArchiveWarn and ArchiveRetry; only ArchiveOk or
            // a positive code lets the call continue.
            if (result < ArchiveOk)
            {
                // GetCurrentMethod().Name is this wrapper's own name, and GetNativeMethodInfo
                // looks that name up on NativeMethods, so the wrapper must keep the same name as
                // the native method it calls.
                LibArchiveErrorException.CreateAndThrowException(archive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Appends a header.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        /// <param name="archiveEntry">The write archive entry handle.</param>
        private static void ArchiveWriteHeader(IntPtr archive, IntPtr archiveEntry)
        {
            var result = NativeMethods.ArchiveWriteHeader(archive, archiveEntry);

            if (result < ArchiveOk)
            {
                LibArchiveErrorException.CreateAndThrowException(archive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Appends a chunk of data to the archive.  No header must be currently in process.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        /// <param name="bufferPtr">The buffer of data to be appended to the archive.</param>
        /// <param name="readBytes">The size in bytes of the buffer to append.</param>
        private static void ArchiveWriteData(IntPtr archive, IntPtr bufferPtr, uint readBytes)
        {
            var result = NativeMethods.ArchiveWriteData(archive, bufferPtr, readBytes);

            if (result < ArchiveOk)
            {
                LibArchiveErrorException.CreateAndThrowException(archive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Performs final processing and releases all resources.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteClose(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteClose, archive);
        }

        /// <summary>
        /// Releases any resources allocated for writing.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteFree(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteFree, archive);
        }

        /// <summary>
        /// Calls ArchiveReadSupportFilterAll.  This enables automatic decompression.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadSupportFilterAll(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadSupportFilterAll, archive);
        }

        /// <summary>
        /// Calls ArchiveReadSupportFormatAll.  This enables this method to read any supported archive format.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadSupportFormatAll(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadSupportFormatAll, archive);
        }

        /// <summary>
        /// Opens the archive for reading.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        /// <param name="fileName">The path to the archive.</param>
        /// <param name="blockSize">The size of the blocks to use when reading the archive.</param>
        private static void ArchiveReadOpenFileName(IntPtr archive, string fileName, uint blockSize)
        {
            var result = NativeMethods.ArchiveReadOpenFileName(archive, fileName, blockSize);

            if (result < ArchiveOk)
            {
                LibArchiveErrorException.CreateAndThrowException(archive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Skips over data in the current archive entry.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadDataSkip(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadDataSkip, archive);
        }

        /// <summary>
        /// Releases any resources allocated for reading.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadFree(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadFree, archive);
        }

        /// <summary>
        /// Calls ArchiveReadSupportCompressionAll.  This enables this method to read any supported compression format.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="inArchive">The read archive handle.</param>
        private static void ArchiveReadSupportCompressionAll(IntPtr inArchive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadSupportCompressionAll, inArchive);
        }

        /// <summary>
        /// Calls ArchiveWriteDiskSetOptions.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="outArchive">The write-to-disk archive handle.</param>
        /// <param name="flags">The options to set.</param>
        private static void ArchiveWriteDiskSetOptions(IntPtr outArchive, int flags)
        {
            var result = NativeMethods.ArchiveWriteDiskSetOptions(outArchive, flags);

            if (result < ArchiveOk)
            {
                LibArchiveErrorException.CreateAndThrowException(outArchive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Calls ArchiveWriteDiskSetStandardLookup.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="outArchive">The write-to-disk archive handle.</param>
        private static void ArchiveWriteDiskSetStandardLookup(IntPtr outArchive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveWriteDiskSetStandardLookup, outArchive);
        }

        /// <summary>
        /// Completes processing of the current entry.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="outArchive">The write-to-disk archive handle.</param>
        private static void ArchiveWriteFinishEntry(IntPtr outArchive)
        {
            // The threshold is ArchiveWarn here, so a warning from finishing an entry is tolerated
            // and only failed or fatal codes throw.
            NativeMethodWrapper(NativeMethods.ArchiveWriteFinishEntry, outArchive, ArchiveWarn);
        }

        /// <summary>
        /// Releases the read archive.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadClose(IntPtr archive)
        {
            NativeMethodWrapper(NativeMethods.ArchiveReadClose, archive);
        }

        /// <summary>
        /// Writes a portion of the current archive entry.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="outArchive">The write-to-disk archive handle.</param>
        /// <param name="buffer"> The buffer of data to write.</param>
        /// <param name="size">The number of bytes of data to write.</param>
        /// <param name="offset">Should start file data at the specified byte offset.</param>
        private static void ArchiveWriteDataBlock(IntPtr outArchive, IntPtr buffer, uint size, long offset)
        {
            var result = NativeMethods.ArchiveWriteDataBlock(outArchive, buffer, size, offset);
            if (result < ArchiveOk)
            {
                LibArchiveErrorException.CreateAndThrowException(outArchive, GetNativeMethodInfo(MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Gets the MethodInfo of the given native method.
        /// </summary>
        /// <param name="methodName">The method to find.</param>
        /// <returns>The MethodInfo of the method.</returns>
        private static MethodInfo GetNativeMethodInfo(string methodName)
        {
            // Only static non-public members are searched; a name with no match yields null.
            return typeof(NativeMethods).GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Calls the given NativeMethodDelegate.  This handles any errors by throwing an exception.
        /// </summary>
        /// <param name="nativeMethod">The delegate to use.</param>
        /// <param name="archive">The archive handle to pass in.</param>
        /// <param name="archiveResult">The minimum result value to consider an error.</param>
        private static void NativeMethodWrapper(NativeMethodDelegate nativeMethod, IntPtr archive, int archiveResult = ArchiveOk)
        {
            // With the default threshold of ArchiveOk, warnings throw just like failures.
            var result = nativeMethod(archive);

            if (result < archiveResult)
            {
                LibArchiveErrorException.CreateAndThrowException(archive, nativeMethod.Method);
            }
        }

        /// <summary>
        /// Closes and frees the read archive.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The read archive handle.</param>
        private static void ArchiveReadCleanup(IntPtr archive)
        {
            // Close runs before free; if close throws, free is not reached.
            ArchiveReadClose(archive);
            ArchiveReadFree(archive);
        }

        /// <summary>
        /// Closes and frees the write archive
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The write archive handle.</param>
        private static void ArchiveWriteCleanup(IntPtr archive)
        {
            // Close flushes the pending output before free releases the handle; the archive file
            // is complete only after this runs, which is when the holder is disposed.
            ArchiveWriteClose(archive);
            ArchiveWriteFree(archive);
        }

        #endregion

        /// <summary>
        /// Creates a new archive with all the supplied source files.  Directories are skipped.
        /// </summary>
        /// <param name="destinationPath">The path to the archive to create.</param>
        /// <param name="archiveDataMembers"> List of archive data members to write into the archive.</param>
        /// <param name="archiveType">The type of the archive file being created.</param>
        /// <param name="rootPath">The optional root path that the target destination directories are placed under.</param>
        /// <exception cref="LibArchiveErrorException">
        /// Thrown when an unexpected native error condition occurs.
        /// </exception>
        public static void CreateArchive(string destinationPath, IEnumerable<ArchiveDataMember> archiveDataMembers, ArchiveType archiveType, string rootPath)
        {
            Verifier.VerifyArgumentIsNotNullOrEmpty(destinationPath, nameof(destinationPath));
            // Disposing the holder runs ArchiveWriteCleanup, so the archive is finished and
            // released even when adding an entry throws.
            using (var archiveHolder = IntPtrHolder.StartArchiveWrite())
            {
                var archive = archiveHolder.Ptr;

                // Configure the archive type this archive will extract to write-to-disk.
                if (archiveType == ArchiveType.TarGz)
                {
                    // The gzip filter and the pax format must both be set before
                    // ArchiveWriteOpenFileName is called.
                    ArchiveWriteAddFilterGZip(archive);
                    ArchiveWriteSetFormatPaxRestricted(archive);
                }
                else if (archiveType == ArchiveType.Ar)
                {
                    // The Ar type adds no compression filter; only the tar form is gzipped.
                    ArchiveWriteSetFormatArBsd(archive);
                }
                // Opening truncates any existing file at destinationPath, so it must come after
                // the filter and format are configured.
                ArchiveWriteOpenFileName(archive, destinationPath);

                // Directory paths already written as entries, shared across all members, so a
                // parent common to many files gets exactly one directory entry.
                var createdDirectoryPaths = new List<string>();
                foreach (var archiveDataMember in archiveDataMembers)
                {
                    // Place the target destination directory under the root path, when one is given.
                    if (!string.IsNullOrEmpty(rootPath))
                    {
                        // This changes the caller's member in place. For example, root "." and
                        // "home\\lvuser\\app" give ".\\home\\lvuser\\app".
                        archiveDataMember.TargetDestinationDirectory = Path.Combine(rootPath, archiveDataMember.TargetDestinationDirectory);
                    }

                    // Create directory entries in the archive for the part of the TargetDestinationDirectories that were created.
                    if (!string.IsNullOrEmpty(archiveDataMember.TargetDestinationDirectory))
                    {
                        // Empty parts are dropped, so leading, trailing or doubled separators do
                        // not produce empty directory levels.
                        var directoryParts = archiveDataMember.TargetDestinationDirectory.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                        var currentLevelBuilder = new System.Text.StringBuilder();
                        foreach (string part in directoryParts)
                        {
                            // Builds each prefix in turn. "a\\b\\c" yields "a", then "a\\b", then
                            // "a\\b\\c", each without a trailing separator because the separator
                            // is appended after the check.
                            currentLevelBuilder.Append(part);
                            string currentLevel = currentLevelBuilder.ToString();
                            if (!createdDirectoryPaths.Contains(currentLevel))
                            {
                                // The path is built with the local separator and a leading ".",
                                // so it matches only paths built that way, such as when rootPath
                                // is ".".
                                if (currentLevel.StartsWith(LvuserHomeLevel))
                                {
                                    // IPK packages expect /home/lvuser and everything under it to be owned by lvuser in the ni group.
                                    if (currentLevel == LvuserHomeLevel)
                                    {
                                        // But mind also that lvuser can write files, so add SGID on it and the rest of contents will respect all subsequent IPK installs to re-use it.
                                        CreateDirectoryArchiveEntry(archive, currentLevel, "2775", "lvuser", "ni");
                                    }
                                    else
                                    {
                                        // Everything under /home/lvuser is expected to have owning lvuser owner and ni group specifier, and 775 directory permission to follow the system norm.
                                        CreateDirectoryArchiveEntry(archive, currentLevel, PackageConstants.DefaultArchiveDirectoryPermissions, "lvuser", "ni");
                                    }
                                }
                                else
                                {
                                    // Honor the FileOwner/FileGroup specifiers for when the IPK package creator has selected some custom location.
                                    CreateDirectoryArchiveEntry(archive, currentLevel, PackageConstants.DefaultArchiveDirectoryPermissions, archiveDataMember.FileOwner, archiveDataMember.FileGroup);
                                }
                                // The path is recorded only after its entry is written; if writing
                                // throws, the path is not marked as created.
                                createdDirectoryPaths.Add(currentLevel);
                            }
                            currentLevelBuilder.Append(Path.DirectorySeparatorChar);
                        }
                    }

                    // Create the path to insert into the archive. This is equal to the destination directory + the file name.
                    var destinationFilePath = Path.Combine(archiveDataMember.TargetDestinationDirectory,
                                                           Path.GetFileName(archiveDataMember.FilePath));

                    // From the source path and archive path, create a new regular file entry in the archive.
                    CreateRegularFileArchiveEntry(
                        archive,
                        archiveDataMember.FilePath,
                        destinationFilePath,
                        archiveDataMember.FilePermissions,
                        archiveDataMember.FileOwner,
                        archiveDataMember.FileGroup);
                }
            }
        }

        /// <summary>
        /// Creates a directory entry in the archive and assigns ownership and permissions.
        /// This API is useful when IPK packages are expected to contain an empty file checkout
        /// of directories assigned specific owners and permissions.
        /// </summary>
        /// <param name="archive">The archive to append a new entry to.</param>
        /// <param name="relativeArchivePath">The path to the file in the archive.</param>
        /// <param name="filePermissions">The file permissions of the source file.</param>
        /// <param name="fileOwner">The name of the user to be assigned permission to write to this file.</param>
        /// <param name="fileGroup">The name of the group to be assigned permission to write to this file.</param>
        private static void CreateDirectoryArchiveEntry(IntPtr archive, string relativeArchivePath, string filePermissions, string fileOwner, string fileGroup)
        {
            using (var archiveEntryHolder = IntPtrHolder.StartArchiveEntry())
            {
                // Directory entries have size 0 and no FileInfo, so WriteArchiveHeader stamps them
                // with the current UTC time.
                WriteArchiveHeader(archive, archiveEntryHolder.Ptr, relativeArchivePath, 0, 
                    LibArchiveDirectoryFileTypeConstant, filePermissions, fileOwner, fileGroup, null);
            }
        }

        /// <summary>
        /// Adds a regular file entry in the archive under the control of the aggregated dll method ArchiveWrite*.
        /// This API is useful when IPK packages contain files copied from arbitrary source repository locations with specific sources,
        /// and should be owned by specific file owners and appear with specific user and group permissions on the target system.
        /// This method internally handles any native error conditions that occur by throwing a .NET Exception.
        /// </summary>
        /// <param name="archive">The archive to append a new entry to.</param>
        /// <param name="sourceFilePath">The path to the source file.</param>
        /// <param name="relativeArchivePath">The path to the file in the archive.</param>
        /// <param name="filePermissions">The file permissions of the source file.</param>
        /// <param name="fileOwner">The name of the user to be assigned permission to write to this file.</param>
        /// <param name="fileGroup">The name of the group to be assigned permission to write to this file.</param>
        private static void CreateRegularFileArchiveEntry(IntPtr archive, string sourceFilePath, string relativeArchivePath, string filePermissions, string fileOwner, string fileGroup)
        {
            using (var archiveEntryHolder = IntPtrHolder.StartArchiveEntry())
            {
                // The FileInfo is read once here; its Length becomes the header size, so the file
                // must not change between the header write and the data write.
                var fileInfo = new FileInfo(sourceFilePath);

                // Verify the source file exists.
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(
                        string.Format(CultureInfo.InvariantCulture, "Source file {0} not found.", sourceFilePath));
                }

                // Verify we are not trying to add the a directory.
                if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture, "Source file {0} is a directory.", sourceFilePath));
                }

                // Write header.
                WriteArchiveHeader(archive, archiveEntryHolder.Ptr, relativeArchivePath, fileInfo.Length, 
                    LibArchiveRegularFileTypeConstant, filePermissions, fileOwner, fileGroup, fileInfo);

                // Write data.
                WriteArchiveData(archive, sourceFilePath);
            }
        }

        /// <summary>
        /// Writes the archive header.
        /// </summary>
        /// <param name="archive">The archive to append a new entry to.</param>
        /// <param name="archiveEntry">The archive entry to write the header to.</param>
        /// <param name="relativeArchivePath">The path to the file in the archive.</param>
        /// <param name="fileSize">The size of the source file.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="filePermissions">The file permissions of the source file.</param>
        /// <param name="fileOwner">The name of the user to be assigned permission to write to this file as.</param>
        /// <param name="fileGroup">The name of the group to be assigned permission to write to this file as.</param>
        private static void WriteArchiveHeader(IntPtr archive, IntPtr archiveEntry, string relativeArchivePath, long fileSize, string fileType, 
            string filePermissions, string fileOwner, string fileGroup, FileInfo fileInfo)
        {
            // Set header options for the entry being written.
            NativeMethods.ArchiveEntrySetPathName(archiveEntry, relativeArchivePath);
            NativeMethods.ArchiveEntrySetSize(archiveEntry, fileSize);
            // The type and permission strings are parsed as octal. "0040000" gives 16384 and
            // "2775" gives 1533. A non-octal digit throws FormatException, and a value above 65535
            // throws OverflowException.
            NativeMethods.ArchiveEntrySetFileType(archiveEntry, Convert.ToUInt16(fileType, 8));
            NativeMethods.ArchiveEntrySetPerm(archiveEntry, Convert.ToUInt16(filePermissions, 8));
            NativeMethods.ArchiveEntrySetUName(archiveEntry, fileOwner);
            NativeMethods.ArchiveEntrySetGName(archiveEntry, fileGroup);
            long aTimeSeconds, mTimeSeconds;
            int aTimeNanoSeconds, mTimeNanoSeconds;
            // A null fileInfo marks a directory entry; both its access and modify times are set to
            // the same current instant.
            if (fileInfo == null)
            {
                GetUnixTimestamp(DateTime.UtcNow, out aTimeSeconds, out aTimeNanoSeconds);
                mTimeSeconds = aTimeSeconds;
                mTimeNanoSeconds = aTimeNanoSeconds;
            }
            else
            {
                GetUnixTimestamp(fileInfo.LastAccessTimeUtc, out aTimeSeconds, out aTimeNanoSeconds);
                GetUnixTimestamp(fileInfo.LastWriteTimeUtc, out mTimeSeconds, out mTimeNanoSeconds);
            }
            NativeMethods.ArchiveEntrySetATime(archiveEntry, aTimeSeconds, aTimeNanoSeconds);
            NativeMethods.ArchiveEntrySetMTime(archiveEntry, mTimeSeconds, mTimeNanoSeconds);

            // Write the entry.
            ArchiveWriteHeader(archive, archiveEntry);
        }

        /// <summary>
        /// Writes the archive data.
        /// </summary>
        /// <param name="archive">The archive to append a new entry to.</param>
        /// <param name="sourceFilePath">The path to the source file.</param>
        private static void WriteArchiveData(IntPtr archive, string sourceFilePath)
        {
            using (var fileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
            {
                var buffer = new byte[8192];
                int count;
                do
                {
                    // The last pass reads 0 bytes and still calls ArchiveWriteData with a count of
                    // 0 before the loop ends.
                    count = fileStream.Read(buffer, 0, buffer.Length);
                    using (var ptrHolder = IntPtrHolder.AllocateScopedNativeBuffer(buffer.Length))
                    {
                        var copyBuffer = ptrHolder.Ptr;
                        // The whole buffer is copied to native memory, but only the first count
                        // bytes are passed as data.
                        Marshal.Copy(buffer, 0, copyBuffer, buffer.Length);
                        ArchiveWriteData(archive, copyBuffer, (uint)count);
                    }

                }
                while (count > 0);
            }
        }

        /// <summary>
        /// Converts a DateTime to unix seconds and nanoseconds
        /// </summary>
        /// <param name="dateTime">The time to format</param>
        /// <param name="totalSeconds">The time in seconds since the epoch reference time January 1st, 1970.</param>
        /// <param name="totalNanoSeconds">The nanoseconds component of the time since the epoch reference time.</param>
        private static void GetUnixTimestamp(DateTime dateTime, out long totalSeconds, out int totalNanoSeconds)
        {
            // For example, 1970-01-01 00:00:01.5 gives totalSeconds 1 and totalNanoSeconds
            // 500000000. Callers pass UTC values, and Subtract ignores Kind. Because TotalSeconds
            // is a double, nanoseconds for present-day times are only approximate.
            var epochReferenceDate = new DateTime(1970, 1, 1);
            var timeSpanSinceReference = dateTime.Subtract(epochReferenceDate);
            var totalSecondsDouble = timeSpanSinceReference.TotalSeconds;
            var totalNanoSecondsDouble = ((totalSecondsDouble - Math.Floor(totalSecondsDouble)) * Math.Pow(10, 9));
            totalSeconds = (long)totalSecondsDouble;
            totalNanoSeconds = (int)totalNanoSecondsDouble;
        }

        /// <summary>
        /// Reads an archive off the disk and returns a list of all of the entries in it.
        /// No entries in the archive will be extracted through this method.
        /// </summary>
        /// <param name="filePath">The archive to read.</param>
        /// <returns>A dictionary of key/value pairs where the keys are the names of the files in the archive
        ///          and the values are file properties.</returns>
        internal static Dictionary<string, string> ListArchiveContentsAndProperties(string filePath)
        {
            var contents = new Dictionary<string, string>();
            using (var inArchiveHolder = IntPtrHolder.StartArchiveRead())
            {
                var inArchive = inArchiveHolder.Ptr;

                // Read all filters in regardless of type.
                ArchiveReadSupportFilterAll(inArchive);
                ArchiveReadSupportFormatAll(inArchive);
                // 10240 is the read block size in bytes.
                ArchiveReadOpenFileName(inArchive, filePath, 10240);

                IntPtr archiveEntry = new IntPtr();
                // The loop stops on any result other than ArchiveOk, including EOF and warnings,
                // without throwing; entries after a warning are not listed.
                while (NativeMethods.ArchiveReadNextHeader(inArchive, ref archiveEntry) == ArchiveOk)
                {
                    // Get the full path of the file, it's user name, group name, and permission level.
                    var outpath = Marshal.PtrToStringAnsi(NativeMethods.ArchiveEntryPathName(archiveEntry));
                    var owner = Marshal.PtrToStringAnsi(NativeMethods.ArchiveEntryUName(archiveEntry));
                    var fileGroup = Marshal.PtrToStringAnsi(NativeMethods.ArchiveEntryGName(archiveEntry));
                    var fileMode = NativeMethods.ArchiveEntryPerm(archiveEntry);
                    // A later entry with the same path overwrites an earlier one. A value looks
                    // like "lvuser - ni - 775", with the mode in octal.
                    contents[outpath] = owner + " - " + fileGroup + " - " + Convert.ToString(fileMode, 8);
                    // The entry's data is skipped so that the next header can be read.
                    ArchiveReadDataSkip(inArchive);
                }
            }

            return contents;
        }

        /// <summary>
        /// Extracts an archive file to the disk.
        /// </summary>
        /// <param name="filePath">The full path to the archive to extract.</param>
        internal static void ExtractArchive(string filePath)
        {
            // Generate flags.
            int extractFlags = ArchiveExtractTime;
            extractFlags |= ArchiveExtractPerm;
            extractFlags |= ArchiveExtractAcl;
            extractFlags |= ArchiveExtractFileFlags;
            extractFlags |= ArchiveExtractSecureSymLinks;
            extractFlags |= ArchiveExtractSecureNoDotDot;
            extractFlags |= ArchiveExtractSecureNoAbsolutePaths;

            // The holders are disposed in reverse order: the disk writer is closed first, then the
            // reader.
            using (var inArchiveHolder = IntPtrHolder.StartArchiveRead())
            using (var outArchiveHolder = IntPtrHolder.StartWriteToDisk())
            {
                var inArchive = inArchiveHolder.Ptr;
                var outArchive = outArchiveHolder.Ptr;

                // Set the input archive type to all to automatically detect format and decompression.
                ArchiveReadSupportFormatAll(inArchive);
                // All formats and compressions are enabled before opening, so the input type is
                // detected automatically.
                ArchiveReadSupportCompressionAll(inArchive);

                // Configure the disk writer.
                ArchiveWriteDiskSetOptions(outArchive, extractFlags);
                ArchiveWriteDiskSetStandardLookup(outArchive);
                // The file is opened only after the read support and the disk writer are
                // configured.
                ArchiveReadOpenFileName(inArchive, filePath, 10240);

                // Iterate through all entries in the archive.
                IntPtr archiveEntry = new IntPtr();
                while (true)
                {
                    // Read the next archive header.
                    var result = NativeMethods.ArchiveReadNextHeader(inArchive, ref archiveEntry);
                    // ArchiveEof (1) is the normal end of the archive.
                    if (result == ArchiveEof)
                    {
                        break;
                    }
                    // Warn and Retry are both at least -20, so such entries proceed; only failed
                    // or fatal codes throw.
                    if (result < ArchiveWarn)
                    {
                        // Exception per native result failure.
                        LibArchiveErrorException.CreateAndThrowException(
                            inArchive,
                            GetNativeMethodInfo("ArchiveReadNextHeader"));
                    }

                    ArchiveWriteHeader(outArchive, archiveEntry);

                    // If the entry holds data, copy the data over.
                    if (NativeMethods.ArchiveEntrySize(archiveEntry) > 0)
                    {
                        CopyData(inArchive, outArchive);
                    }

                    // Prepare for the next archive entry.
                    ArchiveWriteFinishEntry(outArchive);
                }
            }
        }

        /// <summary>
        /// Copies the data from an archive entry (without varifying the path) to the given archive.
        /// </summary>
        /// <param name="inArchive">The archive to get the data from.</param>
        /// <param name="outArchive">The archive to write the data to.</param>
        private static void CopyData(IntPtr inArchive, IntPtr outArchive)
        {
            // The data pointer points into memory owned by libarchive and is valid only until the
            // next read call; it is not freed here.
            IntPtr dataBuffer = new IntPtr();
            UIntPtr dataBufferSize = UIntPtr.Zero;
            long dataBufferOffset = 0;

            while (true)
            {
                var result = NativeMethods.ArchiveReadDataBlock(inArchive, ref dataBuffer, ref dataBufferSize, ref dataBufferOffset);
                if (result == ArchiveEof)
                {
                    return;
                }
                if (result < ArchiveOk)
                {
                    LibArchiveErrorException.CreateAndThrowException(inArchive, GetNativeMethodInfo("ArchiveReadDataBlock"));
                }

                // The offset is passed through so that each block lands at its original position
                // in the output file.
                ArchiveWriteDataBlock(outArchive, dataBuffer, (uint)dataBufferSize, dataBufferOffset);
            }
        }

        /// <summary>
        /// Provides a holder object for an IntPtr, freeing the pointer when the object is disposed.
        /// <remarks>
        /// This type aims to provide automatic resource disposal through the use of a scoped disposable object
        /// </remarks>
        /// </summary>
        private sealed class IntPtrHolder : Disposable
        {
            /// <summary>
            /// Owns one native pointer together with the function that releases it; that function
            /// runs once on disposal and then the pointer is zeroed.
            /// </summary>
            private IntPtr _ptr;
            private readonly Action<IntPtr> _cleanupFunc;

            private IntPtrHolder(IntPtr ptr, Action<IntPtr> cleanupFunc)
            {
                _ptr = ptr;
                _cleanupFunc = cleanupFunc;
            }

            /// <summary>
            /// Allocates an archive handle to write out archives.
            /// </summary>
            public static IntPtrHolder StartArchiveWrite()
            {
                return new IntPtrHolder(NativeMethods.ArchiveWriteNew(), ArchiveWriteCleanup);
            }

            /// <summary>
            /// Allocates an archive handle to write archives to disk.
            /// </summary>
            public static IntPtrHolder StartWriteToDisk()
            {
                // The disk writer is released with the same close-then-free sequence as an archive
                // writer.
                return new IntPtrHolder(NativeMethods.ArchiveWriteDiskNew(), ArchiveWriteCleanup);
            }

            /// <summary>
            /// Allocates an archive entry handle.
            /// </summary>
            public static IntPtrHolder StartArchiveEntry()
            {
                return new IntPtrHolder(NativeMethods.ArchiveEntryNew(), NativeMethods.ArchiveEntryFree);
            }

            /// <summary>
            /// Allocates an archive handle to hold reads.
            /// </summary>
            public static IntPtrHolder StartArchiveRead()
            {
                return new IntPtrHolder(NativeMethods.ArchiveReadNew(), ArchiveReadCleanup);
            }

            /// <summary>
            /// Allocates a buffer of the given size.
            /// </summary>
            public static IntPtrHolder AllocateScopedNativeBuffer(int size)
            {
                // Unmanaged memory released with FreeHGlobal when the holder is disposed.
                return new IntPtrHolder(Marshal.AllocHGlobal(size), Marshal.FreeHGlobal);
            }

            public IntPtr Ptr
            {
                get { return _ptr; }
            }

            /// <summary>
            /// Cleanup runs only through Dispose, not through the finalizer, so a holder that is
            /// never disposed never releases its pointer.
            /// </summary>
            protected override void DisposeManagedResources()
            {
                _cleanupFunc.Invoke(_ptr);
                _ptr = IntPtr.Zero;
                base.DisposeManagedResources();
            }
        }
    }
}
